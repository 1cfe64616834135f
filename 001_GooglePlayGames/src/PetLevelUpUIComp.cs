/*
 * Hosts the level-up screen. SetPetData finds the nested info panel component on its first call
 * and hands it the pet. The confirm button calls SetPetElement on the pet and then refreshes that
 * panel.
 */
using Cyterix;

public class PetLevelUpUIComp : CyterixComponent
{
    private BaseUI mUi;
    private PetLevelUpInformationUIComp mPetLevelUpInformationUIComp;
    private Button mConfirmButton;
    private PetData mPetData;

    public PetLevelUpUIComp()
    {

    }

    /// <summary>
    /// mUi is assigned only inside SetPetData, so SetPetData must run before this lookup.
    /// </summary>
    protected override void OnInit()
    {
        mConfirmButton = mUi.GetChild("Confirm_Button") as Button;
        mConfirmButton.OnMouseClick += OnConfirmButtonClick;
    }

    public void SetPetData(PetData petData)
    {
        if (mPetLevelUpInformationUIComp == null)
        {
            mUi = GetComponent<BaseUI>();
            Panel PetLevelUpInformation_Panel = mUi.GetChild("PetLevelUpInformation_Panel") as Panel;
            mPetLevelUpInformationUIComp = PetLevelUpInformation_Panel.GetComponent<PetLevelUpInformationUIComp>();
        }

        mPetData = petData;

        mPetLevelUpInformationUIComp.SetPetData(mPetData);
    }

    private void OnConfirmButtonClick(Button btn)
    {
        // SetPetElement runs before the refresh, so UpdateUIInformation reads the pet data as that
        // call leaves it.
        mPetData.SetPetElement();
		
        mPetLevelUpInformationUIComp.UpdateUIInformation();
    }
}
