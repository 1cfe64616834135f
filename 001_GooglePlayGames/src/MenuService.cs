/*
 * Keeps track of which main-menu page is showing and switches pages by firing named GUI events
 * through GuiService, playing transition animations on the main panel. ChangePage records the
 * outgoing page on a history stack before calling OpenPage, and PreviosPage either pops that
 * history or jumps back to Main, depending on the current page. OpenPage always disables the
 * outgoing page's event before showing the new one. The shared state is the current page, the
 * history list and the main panel, which must be assigned before any page that animates is opened.
 */
using UnityEngine;
using System.Collections.Generic;
using Cyterix;

public class MenuService : InstanceService<MenuService>
{
    public enum PageTitle { Main, OnlineFight, LBSFight , Arena, Ranking , Store , Mixer , CardDeck, Pet , Gashapon_Normal, Gashapon_Rare , DefSelectCard , AtkSelectCard}

    public delegate void OnCloseLoadingUIFunPtr();
    public OnCloseLoadingUIFunPtr OnCloseLoadingUI;

    private BaseUI mMainPanel;
    private BaseUI mMarqueePanel;
    PageTitle mCurPage;
	/// <summary>
	/// Used as a stack: pushPage appends and popPage takes from the end, so the most recently left
	/// page comes back first.
	/// </summary>
	List<PageTitle> mHistoryPage = new List<PageTitle>();

	public BaseUI MainPanel { get { return mMainPanel; } set { mMainPanel = value; } }
    public PageTitle CurPage { get { return mCurPage; } set { mCurPage = value; } }

    protected override void OnConstructor()
    {
       
    }

    public void ChangePage(PageTitle page)
    {
		// Re-selecting the current page is ignored, so it is neither pushed onto the history nor
		// re-opened.
		if (page == mCurPage) return;
		pushPage(mCurPage);
        OpenPage(page);
    }

    public void OpenPage(PageTitle page)
    {
        CyterixDebug.Log(CyterixDebug.Type.MenuService, CyterixDebug.Level.log, "MenuSerivce : OpenPage => pagbe = " + page + "  mCurPage = "+ mCurPage);
        // Event names are "Event_MainUI_" plus the enum name, so leaving Store sends
        // "Event_MainUI_Store" with Forbid before the new page is shown.
        GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + mCurPage.ToString(), (int)GuiState.Forbid);

        // The current page is updated before the switch, so every case below reads the new page.
        mCurPage = page;

        switch (page)
        {
            case PageTitle.Main:
                GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.Main.ToString(), (int)GuiState.Normal);
				// Main, LBSFight, Ranking and Store dereference mMainPanel, so MainPanel must be
				// set before these pages open.
				mMainPanel.PlayEffectAnimation(GuiState.P_Menu2MainTransformIn);
                break;

            case PageTitle.OnlineFight:
                GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.OnlineFight.ToString(), (int)GuiState.Normal);
                break;
            case PageTitle.LBSFight:			
                // Hides the "CreateOnlineFight" panel before the LBS page is shown.
                GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + "CreateOnlineFight", (int)GuiState.Hide);
				GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.LBSFight.ToString(), (int)GuiState.Normal);
				mMainPanel.PlayEffectAnimation(GuiState.P_LBS2MenuTransformIn);
                break;
            case PageTitle.Arena:
                // Arena only hides "CreateOnlineFight" and sends no show event of its own.
                GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + "CreateOnlineFight", (int)GuiState.Hide);
                break;

            case PageTitle.Ranking:
                GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.Ranking.ToString(), (int)GuiState.Normal);
				mMainPanel.PlayEffectAnimation(GuiState.P_Menu2RankTransformIn);
				// Ranking and Store also play the money animation after their page transition.
				mMainPanel.PlayEffectAnimation (GuiState.P_MoneyBaoAutoIn);
				break;			
			case PageTitle.Store:
				GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.Store.ToString(), (int)GuiState.Normal);
				mMainPanel.PlayEffectAnimation(GuiState.P_Menu2StoreTransformIn);
				mMainPanel.PlayEffectAnimation (GuiState.P_MoneyBaoAutoIn);
                break;
			case PageTitle.Mixer:
				GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.Mixer.ToString(), (int)GuiState.Normal);
                break;
            case PageTitle.CardDeck:
                GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.CardDeck.ToString(), (int)GuiState.Normal);
                break;
			case PageTitle.Pet:
				 GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.Pet.ToString(), (int)GuiState.Normal);
                break;
			case PageTitle.Gashapon_Normal:
				// Both gashapon pages hide the "CreateGashapon" panel before showing their own
				// page.
				GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + "CreateGashapon", (int)GuiState.Hide);
				GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.Gashapon_Normal.ToString(), (int)GuiState.Normal);
                break;
            case PageTitle.Gashapon_Rare:
               GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + "CreateGashapon", (int)GuiState.Hide);
				GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.Gashapon_Rare.ToString(), (int)GuiState.Normal);
                break;
            case PageTitle.DefSelectCard:
                GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.DefSelectCard.ToString(), (int)GuiState.Normal);
                break;
            case PageTitle.AtkSelectCard:
                GuiService.Instance.TriggerGuiEvent("Event_MainUI_" + PageTitle.AtkSelectCard.ToString(), (int)GuiState.Normal);
                break;
        }
    }

    /// <summary>
    /// OpenPage never pushes, so going back does not add to the history. Example: from Main,
    /// ChangePage(Store) pushes Main; PreviosPage on Store pops Main and opens it.
    /// </summary>
    public void PreviosPage()
    {
		switch (mCurPage) {
		case PageTitle.Main:
			break;
		case PageTitle.Ranking:
			// Ranking plays its rank-to-menu animation and then goes straight to Main without
			// reading the history.
			mMainPanel.PlayEffectAnimation (GuiState.P_Rank2MenuTransformIn);
			OpenPage(PageTitle.Main);
			break;			
		case PageTitle.Store:
            // Store and CardDeck are the only pages that return to whatever page was left to reach
            // them.
            OpenPage(popPage());
            break;
        case PageTitle.CardDeck:
            OpenPage(popPage());
            break;
		case PageTitle.OnlineFight:
		case PageTitle.LBSFight:
		case PageTitle.Arena:
		default:
                OpenPage(PageTitle.Main);
			break;
		}

    }


	void pushPage(PageTitle page)
	{
		mHistoryPage.Add (page);
	}

	/// <summary>
	/// Expects at least one entry: on an empty history the index Count - 1 is -1 and the List
	/// indexer throws.
	/// </summary>
	PageTitle popPage()
	{
		PageTitle page = mHistoryPage [mHistoryPage.Count - 1];
		mHistoryPage.RemoveAt (mHistoryPage.Count - 1);

		return page;
	}

    public void CloseLoadingUI()
    {
        // The null check lets this run with no subscriber attached.
        if (OnCloseLoadingUI != null) OnCloseLoadingUI();
    }

}
