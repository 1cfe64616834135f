namespace Cyterix
{
	/// <summary>
	/// 어떤 서비스인지 키값
	/// </summary>
	public enum ServiceType
	{
		//특정 서비스가 일반 서비스 이전에 완료려어야할때 사용하는 큐
		//이나 안쓰일수도 있음...ㅎㄷㄷ
		Singleton,
		//일반 서비스
		Service_01,
		//그 이후 해야하는것 
		Service_02,
		//메인(오브젝트 수동 등록전까지는 이 서비스를 변경시키면 안됩니다.)
		Service_Main,
	}
}
