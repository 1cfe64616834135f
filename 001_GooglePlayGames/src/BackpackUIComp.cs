/*
 * Runs the backpack frame and its four tab buttons. Each tab click goes through ChangePage.
 * ChangePage closes the previous page's panel, re-enables the old tab, shows the waiting message,
 * disables the new tab, plays that tab's effect, and reports the page through OnChangePage.
 * BackpackContentUIComp answers by loading items and calling ChangeCurrentPage, which shows the
 * content and hides the waiting message. On the coin page the coin panel hides the waiting message
 * when it becomes visible. mIsFirst is shared with CoinResourceUIComp through IsFirst.
 */
using Cyterix;

    public class BackpackUIComp : CyterixComponent
    {
        public delegate void OnChangePageFunPtr(int pageType);

        private const int MaxLoadCount = 12;

        #region 成員變數

        #region UI
        private BaseUI mBaseUI;                                         // BackpackUI
        private Button mEquipButton;                                    // 裝備
        #endregion

        #region Guirs Member
        private BackPackPageType mCurrentPageType;                      // 當前目錄
        private Button mCurrentPageBtn;                                 // 當前按鈕

        /// <summary>
        /// A single-handler field: BackpackContentUIComp assigns it in its OnInit, replacing
        /// anything set before.
        /// </summary>
        public OnChangePageFunPtr OnChangePage;
        #endregion

        // 是否第一次開啟背包
        private bool mIsFirst = true;
        #endregion

        #region properties

        /// <summary>
        /// UI部分
        /// </summary>
        public BaseUI UI
        {
            get
            {
                // Falls back to a fresh lookup when the cached UI is not yet set.
                if (mBaseUI != null)
                {
                    return mBaseUI;
                }
                return GetComponent<BaseUI>();
            }
        }

        /// <summary>
        /// 第一次開啟背包?
        /// </summary>
        public bool IsFirst { get { return mIsFirst; } set { mIsFirst = value; } }
        #endregion

        #region UI初始化
        protected override void OnConstructor()
        {
            // BackpackUIComp
            mBaseUI = GetComponent<BaseUI>();
            mBaseUI.OnVisibleChange = OnBackPackVisibleChange;

            // RightUI初始化
			Button button = mBaseUI.GetChild("Bottom_Image/Train_Btn") as Button;
			button.OnMouseClick = OnMouseTrainClick;

			button = mBaseUI.GetChild("Bottom_Image/TamePet_Btn")as Button;
			button.OnMouseClick = OnMouseTamePetClick;

			button = mBaseUI.GetChild("Bottom_Image/CoinResource_Btn")as Button;
			button.OnMouseClick = OnMouseCoinResourceClick;

			button = mBaseUI.GetChild("Bottom_Image/Back_Btn")as Button;
			button.OnMouseClick = OnMouseBackClick;

			button = mBaseUI.GetChild("Bottom_Image/Equip_Btn")as Button;
			// Kept so startup and the back button can return to the equip tab.
			mEquipButton = button;
			button.OnMouseClick = OnMouseEquipClick;
		}

		protected override void OnInit()
        {
            // ChangePage reads mCurrentPageBtn before replacing it, so it must be set before the
            // first call.
            mCurrentPageBtn = mEquipButton;
            ChangePage(BackPackPageType.Equip, mCurrentPageBtn);

			BaseUI backpackContentUI = InstanceService<GuiService>.Instance.GetWidget("BackpackContentUI_Panel");
			if (backpackContentUI != null)
			{
				BackpackContentUIComp backpackContentUIComp = backpackContentUI.GetComponent<BackpackContentUIComp>();
				// Besides OnChangePage, the content panel is opened directly with the starting
				// page's type.
				backpackContentUIComp.OpenContent((int)mCurrentPageType);
			}
		}
        #endregion
        #region MouseClick
        /// <summary>
        /// 點選裝備
        /// </summary>
        private void OnMouseEquipClick(Button btn)
        {
            ChangePage(BackPackPageType.Equip, btn);
        }

        /// <summary>
        /// 點選特訓
        /// </summary>
        private void OnMouseTrainClick(Button btn)
        {
            ChangePage(BackPackPageType.Train, btn);
        }

        /// <summary>
        /// 點選馴養
        /// </summary>
        /// <param name="btn"></param>
        private void OnMouseTamePetClick(Button btn)
        {
            ChangePage(BackPackPageType.TamePet, btn);
        }

        /// <summary>
        /// 點選金幣資訊
        /// </summary>
        /// <param name="btn"></param>
        private void OnMouseCoinResourceClick(Button btn)
        {
            ChangePage(BackPackPageType.CoinResource, btn);
        }

        /// <summary>
        /// 關閉背包
        /// </summary>
        /// <param name="btn"></param>
        private void OnMouseBackClick(Button btn)
        {
			MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn,
				MenuMainUIComp.MainUIEffectState.FadeOutAndOpenNormalityUIAndMainFunctionUI);
			
            // 觸發事件將CoinResource隱藏
            if (mCurrentPageType == BackPackPageType.CoinResource)
            {
                InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_CoinResourceUI", (int)GuiState.hide);
            }

            // 還原上一個Page
            mCurrentPageBtn.IsEnable = true;
            // Resets the state to the equip tab without loading it. The next time the backpack
            // becomes visible, OnBackPackVisibleChange replays ChangePage with these values.
            mCurrentPageBtn.PlayEffectAnimation(GuiState.effect_1);
            mCurrentPageBtn = mEquipButton;

            // 還原上一個Page
            mCurrentPageType = BackPackPageType.Equip;

            // 把Backpack裡面的New拿掉，這樣才算是Guil
            SetShowNew();
        }
        #endregion

        #region Method

        /// <summary>
        /// 資料載入完成後顯示當前Page
        /// </summary>
        public void ChangeCurrentPage()
        {
            // 顯示內容
            if (mCurrentPageType == BackPackPageType.TamePet ||
                mCurrentPageType == BackPackPageType.Train ||
                mCurrentPageType == BackPackPageType.Equip)
            {
                InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_BackpackContentUI", (int)GuiState.show);
            }

			// 魔法陣隱藏
			InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
		}

        /// <summary>
        /// CHANGE 當前Page
        /// </summary>
        /// <param name="backpackPageType"></param>
        /// <param name="CurrentBtn"></param>
        private void ChangePage(BackPackPageType backpackPageType, Button CurrentBtn)
        {
            // 關閉上一個Page的內容
            if (mCurrentPageType == BackPackPageType.TamePet ||
                mCurrentPageType == BackPackPageType.Train ||
                mCurrentPageType == BackPackPageType.Equip)
            {
                // A list page's panel is closed, while the coin page's panel is only hidden.
                InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_BackpackContentUI", (int)GuiState.close);
            }
            else if (mCurrentPageType == BackPackPageType.CoinResource)
            {
                InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_CoinResourceUI", (int)GuiState.hide);
            }

            // With no page yet, the content panel is shown instead of closed.
            if (mCurrentPageType == BackPackPageType.None)
            {
                InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_BackpackContentUI", (int)GuiState.show);
            }

            // 還原上一個Page
            mCurrentPageBtn.IsEnable = true;

            // 魔法陣顯示
            InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none, 0.0f);

            // 新Page
            mCurrentPageBtn = CurrentBtn;
            // The active tab is disabled so clicking it again cannot start a second load.
            mCurrentPageBtn.IsEnable = false;
            mCurrentPageType = backpackPageType;

            // 切換頁面的特效
            switch (mCurrentPageType)
            {
                case BackPackPageType.Equip:
                    mBaseUI.PlayEffectAnimation(GuiState.effect_0);
                    break;
                case BackPackPageType.Train:
                    mBaseUI.PlayEffectAnimation(GuiState.effect_1);
                    break;
                case BackPackPageType.TamePet:
                    mBaseUI.PlayEffectAnimation(GuiState.effect_2);
                    break;
                case BackPackPageType.CoinResource:
                    mBaseUI.PlayEffectAnimation(GuiState.effect_3);
                    break;
            }
            // BackpackContentUIComp.cs 去切換
            if (OnChangePage != null)
            {
                // The content panel ignores page values of 4 or more.
                OnChangePage((int)mCurrentPageType);
            }

            // 顯示CoinResource
            if (mCurrentPageType == BackPackPageType.CoinResource)
            {
                InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_CoinResourceUI", (int)GuiState.show);
            }

            return;
        }

        /// <summary>
        /// 把Backpack裡面的New拿掉，這樣才算是Guil
        /// </summary>
        private void SetShowNew()
        {
            ItemType itemTypeIterator;
            // Casts 1, 2 and 3 to ItemType and clears the new flag on every stored row of those
            // three types.
            for (int i = 1; i < 4; ++i)
            {
                itemTypeIterator = (ItemType)i;
                var list = InstanceService<PlayerItemService>.Instance.GetPlyaerItemFromClient(itemTypeIterator);
                foreach (TableService.TableRow tableRow in list)
                {
                    player_item.row playerItemRow = tableRow as player_item.row;
                    playerItemRow.HideNew();
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Back Pack Visible change 切換Controller
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="isVisible"></param>
        private void OnBackPackVisibleChange(BaseUI ui, bool isVisible)
        {
            // 再次開啟時重新切換頁面
            if (isVisible && !mIsFirst)
            {
                ChangePage(mCurrentPageType, mCurrentPageBtn);
            }
            mIsFirst = isVisible;
        }
        #endregion
    }
