/*
 * Tutorial picker offering three pets. OnInit reads the current teach row, writes its value into
 * the current mission event, and resolves a pet for each of the three consecutive event ids that
 * start at that value. It stores each pet's story and name text ids and creates its image. The
 * arrow buttons cycle the index modulo three and refresh the text and effects. Confirm stores
 * value plus index as the next event, records the index with TeachService and advances the mission
 * event.
 */
using UnityEngine;
using Cyterix;

public class PetsChooseOneComp : CyterixComponent
{
	private const int mPetCount = 3;
	
    private BaseUI mUi;
	private EditText mDetailText;
	private int mIndex;
	private Button mLeftButton;
	private Button mRightButton;
	
	private int[] mMonsterStoryIds;
	private int[] mMonsterNameIds;
	private EditText mMonsterNameText;
	private Image mMonsterSpecialityImage;
	
    //*****************************************************
    //  初始化新手遊戲的寶貝選擇
    //*****************************************************
	protected override void OnInit()
	{
	    mUi = GetComponent<BaseUI>();
		mDetailText = mUi.GetChild("PetDetail_Panel/Introduction_Text") as EditText;
		mMonsterNameText = mUi.GetChild("Name_Panel/MonsterName_Text") as EditText;
		mMonsterSpecialityImage = mUi.GetChild("MonsterSpeciality") as Image;
		Button button = (Button)mUi.GetChild("PetDetail_Panel/Confirm_Button");
		button.OnMouseClick = OnSelectPetConfirm;
		mLeftButton = (Button)mUi.GetChild("LeftArrow_Button");
		mRightButton = (Button)mUi.GetChild("RightArrow_Button");
		mLeftButton.OnMouseClick = OnLeftRightButtonClick;
		mRightButton.OnMouseClick = OnLeftRightButtonClick;

		//获取宠物ID
		if(!InstanceService<TeachService>.IsNull())
		{
			teach.row currentTeach = InstanceService<TeachService>.Instance.CurrentTeach;
			if(currentTeach != null)
			{

				//现在的检查更新的最后的宠物信息，然后为玩家显示对应的宠物信息
				var currentMissonEvent = Singleton<MissionEventService>.Instance.CurrentMissionEvent;
				currentMissonEvent.after_event_id = currentTeach.value ;

				// An entry whose pet lookup returns null stays 0 in both arrays.
				mMonsterStoryIds = new int[3];
				mMonsterNameIds = new int[3];
				for (int i = 0; i < 3; i++) {
					PetData petData = GetPetData(currentTeach.value + i);
					if (petData != null) {
						mMonsterStoryIds [i] = petData.PetRow.story_text;
						mMonsterNameIds [i] = petData.PetRow.text;
						Image petImage = mUi.GetChild ("Pet" + i + "_Image") as Image;
						if (petImage != null) {
							InstanceService<PetService>.Instance.CreatePetImage (petImage, petData.PetId, true);
						}
					}
				}
			}
		}
		// The middle pet is shown first.
		mIndex = 1;

		mUi.PlayEffectAnimation((GuiState)((int)GuiState.PetSelect1 + mIndex));
		setDetailText ();
	}

	/// <summary>
	/// Follows the after_event_id chain from the given id until it reaches a PET-type row, and
	/// returns the first non-null pet in that row's NPC pet list. It returns null on an id of zero
	/// or below, a missing row, or a PET row with no non-null pet.
	/// </summary>
	private PetData GetPetData(int mission_event_id)
	{
		while (mission_event_id>0) {
			var pet_mission_row = Singleton<MissionEventService>.Instance.GetMissionEventRow (mission_event_id);
			if (pet_mission_row != null) {
				if (pet_mission_row.type == MissionEventType.PET) {
					var monsterList = InstanceService<NpcPetService>.Instance.GetNpcPetDatas (pet_mission_row);
					for (int i = 0, n = monsterList.Count; i < n; ++i) {
						if (monsterList [i] != null) {
							return monsterList [i];
						}

					}
					mission_event_id = 0;
				} else {
					mission_event_id = pet_mission_row.after_event_id;
				}
			} else {
				mission_event_id =0;
			}
		}
		return null;

	}
	
	private void OnLeftRightButtonClick(Button button)
	{
		// Left moves forward and right moves back; the wrap below maps index 3 to 0 and -1 to 2.
		if (button == mLeftButton) {
			mIndex ++;
		} else if (button == mRightButton) {
			mIndex --;
		}

		if (mIndex < 0) {
			mIndex += mPetCount;
		} else if (mIndex >= mPetCount) {
			mIndex -= mPetCount;
		}
		
		mUi.PlayEffectAnimation((GuiState)((int)GuiState.PetSelect1 + mIndex));
		setDetailText ();
	}
	
	private void setDetailText()
	{
		mDetailText.Text = Singleton<TextService>.Instance.GetText (mMonsterStoryIds[mIndex]);
		mMonsterNameText.Text = Singleton<TextService>.Instance.GetText (mMonsterNameIds[mIndex]);
		mMonsterSpecialityImage.PlayEffectAnimation ((GuiState)((int)GuiState.PetSelect1 + mIndex));
	}

	private void OnSelectPetConfirm(Button button)
    {
		if (InstanceService<TeachService>.Instance.CurrentTeach != null) {
			mission_event.row curmission = Singleton<MissionEventService>.Instance.CurrentMissionEvent;
			// Example: teach value 100 and index 2 give 102, the same id that OnInit used for the
			// third pet.
			curmission.after_event_id = mIndex + InstanceService<TeachService>.Instance.CurrentTeach.value;
			InstanceService<TeachService>.Instance.SetTeachSelectIndex (mIndex);
			Singleton<MissionEventService>.Instance.ChangeToNextEvent ();
		}
	}
}
