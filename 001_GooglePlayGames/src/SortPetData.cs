/*
 * Bundles a PetData with a focus flag, a SortType and an Element.
 */
using Cyterix;

public class SortPetData
{
    public PetData mPetData;
    public bool mIsFocus = false;
    public SortType mType = SortType.GetTime;
    public Element mElement = Element.None;
}
