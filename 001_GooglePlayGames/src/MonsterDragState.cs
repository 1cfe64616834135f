/// <summary>
/// Internal struct that holds a MonsterData and a DragItemState side by side.
/// </summary>
internal struct MonsterDragState
{
    public MonsterData mMonsterData;
    public DragItemState mDragItemState;
}
