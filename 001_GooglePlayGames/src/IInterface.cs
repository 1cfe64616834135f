/*
 * Declares contracts only, with no logic, for battle effects, cutscene callbacks, items, item use
 * on a pet, training list rows, monster UI data and sale items, all left to implementing classes.
 */
using System;

public interface IBattleEffect
{
    BattleEffectType Type { get; }
    int RelativeValue { get; }
    EffectTargetType Target { get; }
}

/// <summary>
/// CutsceneAction最原始的介面
/// </summary>
public interface ICutsceneActionData
{
    /// <summary>
    /// 根據objectName來獲取對應的fxName
    /// </summary>
    void GetFxName(string objectName, out string fxPrefabName, out UnityEngine.Transform[] parentTrans, out float[] scale);

    /// <summary>
    /// fxName播完時的function
    /// </summary>
    void OnPlayFxFinish(string fxName);

    /// <summary>
    /// 丟GUIEvent
    /// </summary>
    void TriggerGuiEvent(string eventName, int eventID);

    // StateEvent會用到

    /// <summary>
    /// 在播放該動畫前可以否先做一些確認，比如是否有對應的動畫已經在播了
    /// </summary>
    /// <returns>回傳該動畫是否可以被播放</returns>
    bool CanPlayAnim(string animName, UnityEngine.GameObject animObj);
}

public interface IItem
{
    Rare Rarity { get; }
    ItemType Type { get; }
    string Text { get; }
    /// <summary>
    /// Callers that pass nothing get ShowCommonType.OnlyValue, and TipInfo likewise gets -1 as
    /// count, so implementers see -1 when no count is given.
    /// </summary>
    string Comment(ShowCommonType showType = ShowCommonType.OnlyValue);
    string Icon { get; }
    string TipInfo(int count = -1);
    int ID { get; }
    int SellType { get; }
    int SellValue { get; }
}

public interface IItemMachine
{
    /// <summary>
    /// execute and useFail receive the same item array and pet; only execute returns a value, an
    /// int whose meaning is left to the implementer.
    /// </summary>
    int execute(PlayerItemInfo[] playerItemInfo, PetData petData);
    void useFail(PlayerItemInfo[] playerItemInfo, PetData petData);
}

public interface IMonsterTrainListItem
{
    void Refresh(MonsterTrainListItemComp listItem);
    void OnSelectMonster(MonsterTrainListItemComp listItem);
    string GetTip(player_item.row player_item_row);
    string GetTitle();

    void Destroy();

    /// <summary>
    /// Refresh, OnSelectMonster and OnUseItemFinished all receive the list item component, so one
    /// implementation can serve many rows.
    /// </summary>
    void OnUseItemFinished(MonsterTrainListItemComp listItem);
}

public interface IMonsterUiData
{
    void SetPos();
    void StopEffect();
}

public interface ISaleItem
{
    bool is_sell { get; }
    ResourceType resource_type { get; }

    int selling_price { get; }
    int quantity { get; }
}
