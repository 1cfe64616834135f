/*
 * Holds the scene name and pet settings for a test run; test mode is on whenever the test scene
 * name is non-empty.
 */
using UnityEngine;
using Cyterix;

public class AdventureMain : Cyterix.InstanceService<AdventureMain>
{
    // 測試場景名稱
    public string _TestScene;

    // 測試所使用的條件
    public Element _TestPetElement = Element.Water;
    public int _TestPetModelID = 1;
    public int _TestPetEvoState = 0;

    /// <summary>
    /// 是否為測試模式
    /// </summary>
    public bool IsTestMode
    {
        get
        {
            return !string.IsNullOrEmpty(_TestScene);
        }
    }
}
