using System;

namespace Cyterix
{
    /// <summary>
    /// SFSMessageHandler.OnMessage에 리턴 값 리스트
    /// 체크 로직 : SwitchStatjoin[NONE] -> TABLE_DOWNLOAD -> TABLE_SELECT -> TABLE_UPDATE -> TABLE_INSERT -> TABLE_DELETE -> TABLE_LOAD ->TABLE_ACTION-> TABLE_REFRESH
    /// 완료 이벤트 : EVENT_JOIN -> EVENT_LOGIN -> EVENT_LOGOUT -> EVENT_NEW_ROOM -> EVENT_PLAYER_SWITCHED -> EVENT_PRIVATE_MESSAGE ->  DIALOGUE ->EVENT_PUBLIC_MESSAGE -> EVENT_ROOM_LOST ->EVENT_SERVER_READY -> EVENT_SPECTATOR_SWITCHED
    /// 미완 이벤트 : EVENT_FILE_UPLOAD -> EVENT_USER_EXIT -> EVENT_USER_LOST
    /// 비고 : 문제가 생기면 그냥 리턴 하면 될듯 처리 안하면서 문제 생겼을 때 알려주기용
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 정착 UDP로 처리하는 메세지
        /// </summary>
        NONE,
        /// <summary>
        /// Temp 테이블을 JSON으로 다운로드 완료
        /// 설명 : UserAvatarStr이랑 Items를 받아 묶었습니다. 관계없는 애들은  public JObject jo(구분 Object)로 넣었습니다. 작업때 한번 정의해주시면됩니다.
        /// </summary>
        TABLE_DOWNLOAD,
        /// <summary>
        /// Temp1 테이블을 TransationInfo.TransactionType에 맞게 테이블 값 완료
        /// </summary>
        TABLE_SELECT,
        /// <summary>
        /// Temp2 테이블을 TransationInfo.TransactionType만큼 변경된 값 완료
        /// </summary>
        TABLE_UPDATE,
        /// <summary>
        /// XT.Request를 호출하여 TransationInfo.TransactionType만큼 삽입된 값 완료
        /// </summary>
        TABLE_INSERT,
        /// <summary>
        /// XT.Request를 호출하여 TransationInfo.TransactionType에 맞게 지워진 값 완료
        /// </summary>
        TABLE_DELETE,
        /// <summary>
        /// XT.Request 요청한 결과 호출 받은 정보를 AVatarEntity에 변화 시킨 값 완료
        /// </summary>
        TABLE_LOAD,
        /// <summary>
        /// XT.Request 요청한 결과 호출 받은 정보를 AVatarEntity을 호출 받은 값으로 변경 완료
        /// </summary>
        TABLE_REFRESH,
        /// <summary>
        /// TransationInfo 이용하여 사용하고 있는 아이템 교체산업 완료
        /// </summary>
        TABLE_ACTION,
        /// <summary>
        /// 리스트 테이블 초기화 완료
        /// </summary>
        TABLE_CLEAR,
        /// <summary>
        /// 파일 올리기 완료
        /// </summary>
        EVENT_FILE_UPLOAD,
        /// <summary>
        /// 누군가의 게임 입장
        /// </summary>
        EVENT_JOIN,
        /// <summary>
        /// 관리자 로그인 체크
        /// </summary>
        EVENT_LOGIN,
        /// <summary>
        /// 누군가의 로그아웃
        /// </summary>
        EVENT_LOGOUT,
        /// <summary>
        /// 새로운 룸을 추가 했을 때
        /// </summary>
        EVENT_NEW_ROOM,
        /// <summary>
        /// 유저가 방을 옮겼을 때
        /// </summary>
        EVENT_PLAYER_SWITCHED,
        /// <summary>
        /// 누군가에게 전달된 Dialogue 메시지
        /// </summary>
        EVENT_PRIVATE_MESSAGE,
        /// <summary>
        /// 누군가의 Dialogue 메시지
        /// </summary>
        EVENT_PUBLIC_MESSAGE,
        /// <summary>
        /// 룸 리스트 삭제 될 때
        /// </summary>
        EVENT_ROOM_LOST,
        /// <summary>
        /// 서버 설정이 완료 되었을 때
        /// </summary>
        EVENT_SERVER_READY,
        /// <summary>
        /// 참여자가 온라인 참여자로 전환할 때
        /// </summary>
        EVENT_SPECTATOR_SWITCHED,
        /// <summary>
        /// 추가 유저 정보 등록 완료
        /// </summary>
        EVENT_USER_EXIT,
        /// <summary>
        /// 유저가 편집하게 되었을 때
        /// </summary>
        EVENT_USER_LOST,
        /// <summary>
        /// 서버에 접속 했을 때
        /// </summary>
        EVENT_ON_CONNECTION,
        /// <summary>
        /// 서버 연결이 끊겼을 때
        /// </summary>
        EVENT_ON_CONNECTION_LOST,
        /// <summary>
        /// 서버의 연결이 끊어졌을 때
        /// </summary>
        EVENT_DISCONNECT,
        /// <summary>
        /// 게임 접속자 로그인 완료
        /// </summary>
        EVENT_LOGIN_END,
        /// <summary>
        /// 게임 접속자 방 입장 응답
        /// </summary>
        EVENT_PLAYER_SELECT_GAME_SERVER,
        /// <summary>
        /// 해당 유저의 여러 건 데이터 요청
        /// </summary>
        MULTI_TABLE_SELECT,

        /// <summary>
        /// These members have implicit values that follow MULTI_TABLE_SELECT; inserting a member
        /// anywhere above shifts all of them.
        /// </summary>
        EVENT_PICTURE_UPLOAD,
        EVENT_PICTURE_DOWNLOAD,
        EVENT_ACCESS_ERROR,

        /// <summary>
        /// Values are implicit, so any code holding the raw number of these events depends on the
        /// member order.
        /// </summary>
        EVENT_TRANSACTION_VERIFY_RECEIVE,
        EVENT_CHECK_CONNECTION,
        EVENT_SERVER_FORCE_LOGOUT,
        EVENT_ON_FORCE_LOGOUT,

        /// <summary>
        /// This is the last member; append new message types after it to keep existing numbers.
        /// </summary>
        EVENT_LOG_TO_SERVER,

        /// <summary>
        /// Other names the game's handlers use for the events above; each equals the event its
        /// handler receives, so no new number is taken.
        /// </summary>
        NULL = NONE,
        LOGIN = EVENT_LOGIN,
        AccountLogin = EVENT_LOGIN,
        LOGIN_END = EVENT_LOGIN_END,
        PlynetAccountLogin = EVENT_LOGIN_END,
        EVENT_LOGIN_SERVER_END = EVENT_LOGIN_END,
        CONNECTION = EVENT_ON_CONNECTION,
        CONNECTION_LOST = EVENT_ON_CONNECTION_LOST,
        OnDisconnection = EVENT_ON_CONNECTION_LOST,
        ACCESS_ERROR = EVENT_ACCESS_ERROR,
        SELECT_SERVER_RESPONSE = EVENT_PLAYER_SELECT_GAME_SERVER,
        FORCE_LOGOUT = EVENT_ON_FORCE_LOGOUT,
    }
}
