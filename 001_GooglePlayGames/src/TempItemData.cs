/*
 * Pairs an ItemData with an integer field named mIsEquip.
 */
using Cyterix;

public class TempItemData
{
    public ItemData mItemData;
    public int mIsEquip;
}
