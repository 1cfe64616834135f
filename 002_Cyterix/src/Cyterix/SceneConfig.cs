namespace Cyterix
{
    /// <summary>
    /// None is 0 and marks the value that is not used; Title is 1.
    /// </summary>
    public enum SceneConfig
    {
        /// <summary>
        /// 사용 안함
        /// </summary>
        None,
        Title,

        /// <summary>
        /// The game's scenes, named as CustomSceneConfig names them, so that a converted value and
        /// its ToString() are the scene's own name.
        /// </summary>
        Login,
        Intro,
        GameFlow,
        CreatePlayerData,
        Menu,
        TeamSelector,
        Store,
        Prototype,
        Contest,
        Adventure,
        Arena,
        TracePet,
        TestLayoutScene,
        test,
        testADV,
        StartPage,
        Battle,
        Admin,
        TableExporter,
        TestListbox,
    }
}
