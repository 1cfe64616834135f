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

		// Other names for the four categories: the tag is read back with ToEnum, so each name
		// lands in the category of the value it equals. Only System (= Singleton) persists, and
		// the project's public and game services (player data, GUI) live across scenes.
		System = Singleton,
		GLOBAL = Singleton,
		AlwaysExist = Singleton,
		PROJECT_PUBLIC = Singleton,
		PROJECT_GAME = Singleton,
		PROJECT_SCENE = Service_02,
		Publish = Service_Main,
		ChildrenSceneRoot = Service_Main,
		Layout = Service_Main,
		Action = Service_Main,
		Behavier = Service_Main,
		Scene = Service_Main,
		MainService = Service_Main,
	}
}
