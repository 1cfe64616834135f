/*
 * Runs the player letter list window. It binds a ListBox to PlayerLetterService's
 * PlayerLetterRows, sorted newest first by LetterComparer, and assigns its handlers to the
 * service's load, claim, claim-all and remove callbacks. Opening the window asks the service to
 * load letters, and hiding it clears the list box. Scrolling near the end loads further pages or
 * fills gaps. After each change the count text and the enable state of the get-all button are
 * recalculated from the service's rows.
 */
using System.Collections.Generic;
using Cyterix;
using System.Collections;
using System;

public class PlayerLetterUIComp : CyterixComponent
{
    private BaseUI mUI;

    private ListBox mLetterListBox;
    private EditText mCountText;
    private Button mGetAllButton;

    public PlayerLetterUIComp()
    {
    }

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mUI.OnVisibleChange = OnLetterUIVisible;
        mCountText = mUI.GetChild("CountText") as EditText;

        mLetterListBox = mUI.GetChild("PlayerLetter_Listbox") as ListBox;
        mLetterListBox.OnDragOverItemIndexRange += OnDragOveritemIndexRange;
        // LetterComparer orders items by later send_time first, breaking ties by higher id first.
        mLetterListBox.SortComparer = new LetterComparer();

        mGetAllButton = mUI.GetChild("BottomBg_Image/GetAllButton") as Button;
        mGetAllButton.OnMouseClick = OnGetAllButtonClick;

        Button closeBtn = mUI.GetChild("BottomBg_Image/CloseButton") as Button;
        closeBtn.OnMouseClick = OnCloseButtonClick;

        if (InstanceService<PlayerLetterService>.IsNull() == false)
        {
            // These are plain assignments, so each one replaces any handler set earlier, and only
            // the most recently constructed window receives the service's callbacks.
            InstanceService<PlayerLetterService>.Instance.OnLoadPlayerLetterEnd = OnUpdatePlayerLetter;
            InstanceService<PlayerLetterService>.Instance.OnGetPlayerLetterRewardEnd = OnGetPlayerLetterReward;
            InstanceService<PlayerLetterService>.Instance.OnGetAllPlayerReward = OnGetAllPlayerReward;
            InstanceService<PlayerLetterService>.Instance.OnRemovePlayerLetter = RemoveLetter;
        }
    }

    protected override void OnInit()
    {
        UpdateLetterCountText();
        SetGetAllLetterRewardButton();
    }

    private void OnLetterUIVisible(BaseUI ui, bool isVisible)
    {
        // The service is told about visibility before loading, and hiding empties the list box, so
        // reopening rebuilds the items.
        InstanceService<PlayerLetterService>.Instance.IsLetterUIVisible = isVisible;
        if (isVisible == true)
        {
            //load more player_letter.list
            if (InstanceService<PlayerLetterService>.Instance.IsFirstTimeLoadLatter)
            {
                InstanceService<PlayerLetterService>.Instance.LoadPlayerLetterFirstTime();
            }
            else
            {
                InstanceService<PlayerLetterService>.Instance.LoadPlayerLetter(true, null);
            }

            mLetterListBox.UpdateAllItem();

            SetGetAllLetterRewardButton();
        }
        else
        {
            mLetterListBox.CleanItem();
        }
    }

    private void SetGetAllLetterRewardButton()
    {
        CyterixSTL.List<player_letter.row> letterList = InstanceService<PlayerLetterService>.Instance.PlayerLetterRows;
        bool isEnable = false;
        // The button is enabled as soon as one non-announce letter is found whose reward is not a
        // pet, or is a pet while the pet limit is not reached. An empty list, or one with only
        // announce letters, leaves it disabled.
        for (int i = 0; i < letterList.Count; i++)
        {
            if (letterList[i].letter_type != player_letter.row.LetterType.announce)
            {
                if (letterList[i].reward_type == (int)ItemType.pet)
                {
                    if ((InstanceService<PlayerPetService>.Instance.IsPlayerPetLimit()) == false)
                    {
                        isEnable = true;
                        break;
                    }
                }
                else
                {
                    isEnable = true;
                    break;
                }
            }
        }
        mGetAllButton.IsEnable = isEnable;
    }

    /// <summary>
    /// The parameter is not read; the rows always come from the service.
    /// </summary>
    private void OnUpdatePlayerLetter(player_letter.row[] player_letter_rows = null)
    {
            CyterixSTL.List<player_letter.row> letterList = InstanceService<PlayerLetterService>.Instance.PlayerLetterRows;

            int num = 0;
            // Each call adds at most 20 rows that the list box lacks, and stops after the row
            // marked LastLetter, which is itself added if missing. Example: with 50 rows and none
            // shown, the first call adds rows 0 to 19 and the next call skips those and adds rows
            // 20 to 39.
            for (int i = 0; i < letterList.Count; i++)
            {
                if (mLetterListBox.IsContain(letterList[i]) == false)
                {
                    num = num + 1;
                    mLetterListBox.AddItem(letterList[i]);
                }

                if (num >= 20 || letterList[i]._download_letter_type == player_letter.row.DownloadLetterType.LastLetter)
                {
                    break;
                }
            }

        mLetterListBox.UpdateAllItem();
        UpdateLetterCountText();
        SetGetAllLetterRewardButton();
    }

    private void OnGetAllButtonClick(Button button)
    {
        InstanceService<PlayerLetterService>.Instance.GetAllPlayerLetterReward();
    }

    private void OnCloseButtonClick(Button button)
    {
        // Unread non-announce letters are marked read locally before SendIsReadAnnounceLetter is
        // called and before returning to the main menu.
        CyterixSTL.List<player_letter.row> letterList = InstanceService<PlayerLetterService>.Instance.PlayerLetterRows;
        for(int i = 0; i < letterList.Count; i++)
        {
            if (letterList[i].letter_type != player_letter.row.LetterType.announce && letterList[i].is_read == 0)
            {
                letterList[i].is_read = 1;
            }
        }
        InstanceService<PlayerLetterService>.Instance.SendIsReadAnnounceLetter();

        MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndOpenMainFunctionUI);
    }

    private void UpdateLetterCountText()
    {
        mCountText.Text = InstanceService<PlayerLetterService>.Instance.TotalLetterCount.ToString();
    }

    private void OnGetPlayerLetterReward(player_letter.row player_letter_row)
    {
        mLetterListBox.RemoveItem(player_letter_row);
        UpdateLetterCountText();
        SetGetAllLetterRewardButton();
    }

    private void OnGetAllPlayerReward()
    {
        mLetterListBox.CleanItem();
        // After claiming all, the list is rebuilt from the service's current rows rather than
        // patched item by item.
        mLetterListBox.AddItems(InstanceService<PlayerLetterService>.Instance.PlayerLetterRows);
        mLetterListBox.UpdateAllItem();
        UpdateLetterCountText();
        SetGetAllLetterRewardButton();
    }

    private void RemoveLetter(player_letter.row player_letter_row)
    {
        mLetterListBox.RemoveItem(player_letter_row);
        UpdateLetterCountText();
        SetGetAllLetterRewardButton();
    }

    private void OnDragOveritemIndexRange()
    {
        // The index is the count of real items, excluding the blank padding items at both ends.
        object userData = mLetterListBox.GetItem(mLetterListBox.ItemCount - mLetterListBox.FrontBlankItemCount - mLetterListBox.RearBlankItemCount);
        if (userData != null)
        {
            player_letter.row nowPlayerLetter = (player_letter.row)userData;
            // When that item is the last loaded row and the service holds fewer rows than
            // TotalLetterCount, the next page is requested and nothing else happens.
            if (nowPlayerLetter.id == InstanceService<PlayerLetterService>.Instance.PlayerLetterRows[InstanceService<PlayerLetterService>.Instance.PlayerLetterRows.Count - 1].id)
            {
                if (InstanceService<PlayerLetterService>.Instance.PlayerLetterRows.Count < InstanceService<PlayerLetterService>.Instance.TotalLetterCount)
                {
                    InstanceService<PlayerLetterService>.Instance.LoadPlayerLetter(false, null);
                    return;
                }
            }
            else if (nowPlayerLetter._download_letter_type == player_letter.row.DownloadLetterType.LastLetter)
            {
                // An item marked LastLetter ends a loaded block. If the row marked FirstLetter has
                // a lower id and both ids are positive, the range between the two ids is
                // requested.
                player_letter.row nextLoadPlayerLetter = InstanceService<PlayerLetterService>.Instance.GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.FirstLetter);
                if (nextLoadPlayerLetter != null && nextLoadPlayerLetter.id < nowPlayerLetter.id && nextLoadPlayerLetter.id > 0 && nowPlayerLetter.id > 0)
                {
                    InstanceService<PlayerLetterService>.Instance.LoadPlayerLetter(false, new int[] { nextLoadPlayerLetter.id, nowPlayerLetter.id });
                    return;
                }
            }

            // Otherwise, if the list box shows fewer real items than the service holds,
            // OnUpdatePlayerLetter adds the next batch of up to 20.
            if (mLetterListBox.ItemCount - mLetterListBox.FrontBlankItemCount - mLetterListBox.RearBlankItemCount < InstanceService<PlayerLetterService>.Instance.PlayerLetterRows.Count)
            {
                OnUpdatePlayerLetter();
            }
        }
    }

    public class LetterComparer : Singleton<LetterComparer>, IComparer
    {
        public LetterComparer()
        {
        }

        /// <summary>
        /// Example: a.send_time 10 and b.send_time 20 give 1, so a sorts after b; equal times
        /// compare ids the same way.
        /// </summary>
        public int Compare(object x, object y)
        {
            player_letter.row a = (player_letter.row)x;
            player_letter.row b = (player_letter.row)y;

            if (b.send_time != a.send_time)
            {
                return b.send_time.CompareTo(a.send_time);
            }
            return b.id.CompareTo(a.id);
        }
    }


}
