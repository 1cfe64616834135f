namespace Cyterix
{
    /// <summary>
    /// NOT_CONNECT is explicitly 0, so the default status means not connected.
    /// </summary>
    public enum SFSStatus
    {
        #region 연결 관련
        /// <summary>
        /// 연결 전
        /// </summary>
        NOT_CONNECT = 0,
        /// <summary>
        /// 연결 시도
        /// </summary>
        ON_CONNECT,
        /// <summary>
        /// 연결이 끊어졌음
        /// </summary>
        CONNECTION_LOST,
        /// <summary>
        /// 연결을 끊을 시도
        /// </summary>
        DISCONNECTION,
        /// <summary>
        /// 서버 연결 됨
        /// </summary>
        CONNECTED,
        /// <summary>
        /// 서버 연결 실패
        /// </summary>
        CONNECTION_FAILED,

        #endregion

        #region 로그인 관련

        /// <summary>
        /// 로그인 시도
        /// </summary>
        ON_LOGIN,
        /// <summary>
        /// 로그인됨
        /// </summary>
        LOGGEDIN,
        /// <summary>
        /// 로그아웃 시도
        /// </summary>
        ON_LOGOUT,
        /// <summary>
        /// 로그아웃됨
        /// </summary>
        LOGGEDOUT,
        /// <summary>
        /// 로그인 실패
        /// </summary>
        LOGIN_FAILED,

        #endregion

        #region 로비
        /// <summary>
        /// 입장
        /// </summary>
        JOINNED_ROOM,
        /// <summary>
        /// Value 12; placed in the lobby region but carries a logout state.
        /// </summary>
        ON_FORCE_LOGOUT,
        #endregion

        // Disconnected because the client must be updated first.
        APP_UPDATE
    }
}
