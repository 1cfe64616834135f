/*
 * Spawns a tappable lucky soul on the battle UI panel, flies it along a random curve, and lets the
 * player collect it for a reward row that is handed to BattleService. OnInit reads speed, rate and
 * timing settings, loads the group's table rows and subscribes to battle period changes, which
 * gate OnUpdate through mCanUpdate and load the per-wave list of row ids. OnUpdate runs a
 * generation countdown, then an alive countdown that moves the soul, then a withdraw flight to an
 * off-screen point. A press ends in a collect animation; that animation's finish, or the end of
 * the withdraw flight, calls RecoverLuckySoul, which parks the button and draws a fresh generation
 * delay.
 */
using UnityEngine;
using CyterixSTL;


public class LuckySoulSystemUIComp : Cyterix.AdvanceComponent
{
	/// <summary>
	/// Cache of table rows per group id, filled on first lookup by GetLuckySoulByGroupId.
	/// </summary>
	private Dictionary<int, List<lucky_soul.row>> mLuckySoulTableData = new Dictionary<int, List<lucky_soul.row>>();
	private Cyterix.TableService.Table mLuckySoulTable;
	private int mLuckSoulTotalProbability;
	/// <summary>
	/// Row ids for the current wave, indexed by mLuckySoulCurrentGenerateNum, so the n-th soul of a
	/// battle uses entry n; loaded on EnterBattle and required non-null for updates to run.
	/// </summary>
	private int[] mLuckySoulOnWave;

	private int mLuckySoulGroupId = 1;
	private List<lucky_soul.row> mLuckSoulRows = new List<lucky_soul.row>();
	/// <summary>
	/// Row of the soul currently shown; RecoverLuckySoul sets it to null, and OnLuckySoulPress only
	/// grants a reward while it is set.
	/// </summary>
	private lucky_soul.row mLuckySoulData;

	private Cyterix.Panel mUI;
	private Cyterix.Button mLuckySoulBtn;
    private Cyterix.Image mLuckySoulImg;
    private Cyterix.Image mLuckySoulContentImg;
	private Cyterix.EditText mLuskySoulNumberEditText;

	/// <summary>
	/// Both vectors hold a (min, max) range parsed from config, in the same units as dt; x is the
	/// lower and y the upper bound of the random draw.
	/// </summary>
	private Vector2 mLuckySoulAliveTime = Vector2.zero;
	private Vector2 mLuckySoulGenerateTime = Vector2.zero;

	/// <summary>
	/// Remaining alive time of the current soul; a negative value means no soul is in its alive
	/// phase, which OnUpdate checks before moving it.
	/// </summary>
	private float mAliveTimeCountDown = -1;
	private float mSpeed = 200f;
	/// <summary>
	/// Minimum summed length of a generated path; recomputed in OnInit from the speed and the
	/// maximum alive time.
	/// </summary>
	private float mMinDist = 3000f;

	private int mLuckySoulGenerateRate;
	private int mLuckySoulMaxNum;
	private int mLuckySoulCurrentGenerateNum;

	private bool mCanUpdate;
	private float mGenerateTimeCountDown;

	/// <summary>
	/// Off-screen parking position for the hidden button and its effect.
	/// </summary>
	private Vector2 mRecoverPoint = new Vector2(-1000f, -1000f);

	/// <summary>
	/// Distance flown along the current path; divided by mTotalDist to get the curve fraction
	/// passed to FollowCurve.
	/// </summary>
	private float mCurrentDistCount;
	private float mTotalDist;
	private FollowCurve mFollowCurve;
	private GameObject mPath;
	private GameObject mFirstPoint;
	private GameObject mRecoverPath;
	private bool mIsWithdrawing;
	public static LuckySoulSystemUIComp Instance { get; private set; }

	private GameObject mFxObj;

	/// <summary>
	/// Pool of spare path point objects that RecoverPathPoint moves out of the curve; they are
	/// reused when new paths are built.
	/// </summary>
	private List<GameObject> mPathPointRecoverList;

	private bool mIsStop;

	/// <summary>
	/// When set, the next GenerateLuckSoul skips the rate roll; it is cleared after one use.
	/// </summary>
	private bool mForSure;

	/// <summary>
	/// True from a successful generation until RecoverLuckySoul; only while it is set do period
	/// changes show or hide the button and effect.
	/// </summary>
	private bool mIsWorking;
	protected override void OnConstructor()
	{
		Instance = this;
		mLuckySoulData = new lucky_soul.row();

		mUI = GetComponent<Cyterix.Panel>();
		mLuckySoulBtn = (Cyterix.Button)mUI.GetChild("LuckySoul");
		mLuckySoulBtn.OnPlayAnimationFinish = OnLuckySoulPlayAnimFinish;
		mLuckySoulBtn.OnMousePress = OnLuckySoulPress;
        mLuckySoulImg = (Cyterix.Image)mLuckySoulBtn.GetChild("c_01");
        mLuckySoulContentImg = (Cyterix.Image)mLuckySoulBtn.GetChild("icon");
        mLuskySoulNumberEditText = (Cyterix.EditText)mLuckySoulBtn.GetChild("number");
        mPathPointRecoverList = new List<GameObject>();
        // Loads the effect asset that GenerateLuckSoul later creates under the same name.
        Cyterix.Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(CyterixConvert.ConvertCustomEnum<Cyterix.AssetBundleType>(CustomAssetBundleType.Battle), Cyterix.ResourceGroupService.ResourceGroup.Scene, "p_e_luckysoul001");
	}

	protected override void OnInit()
	{

		if (Cyterix.Singleton<MiscellaneousService>.Instance != null)
		{
			mSpeed = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.LuckySoulMoveSpeed);
			mLuckySoulGenerateRate = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.LuckySoulGenerateRate);
			string luckSoulStr = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<string>(MiscellaneousConfig.LuckySoulTime);
			// The time setting has the form "a,b;c,d": the first pair is the generation delay
			// range and the second the alive time range; a part with another shape leaves that
			// range at zero.
			string[] luckSoulVector = luckSoulStr.Split(';');
			if (luckSoulVector.Length == 2)
			{
				string[] luckSoulGenerateTimeVector = luckSoulVector[0].Split(',');
				if (luckSoulGenerateTimeVector.Length == 2)
				{
					mLuckySoulGenerateTime.x = CyterixConvert.ToFloat(luckSoulGenerateTimeVector[0]);
					mLuckySoulGenerateTime.y = CyterixConvert.ToFloat(luckSoulGenerateTimeVector[1]);
				}
				luckSoulGenerateTimeVector = luckSoulVector[1].Split(',');
				if (luckSoulGenerateTimeVector.Length == 2)
				{
					mLuckySoulAliveTime.x = CyterixConvert.ToFloat(luckSoulGenerateTimeVector[0]);
					mLuckySoulAliveTime.y = CyterixConvert.ToFloat(luckSoulGenerateTimeVector[1]);
					// The path is 1.5 times the farthest the soul can fly while alive; e.g. speed
					// 200 and a maximum of 10 gives 3000, so the curve fraction stays at or below
					// about 0.67 before withdrawal starts.
					mMinDist = mSpeed * mLuckySoulAliveTime.y * 1.5f;
				}
			}
			mLuckySoulMaxNum = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.LuckySoulMaxNumInOneBattle);
		}

		if (!Cyterix.InstanceService<Cyterix.TableService>.IsNull())
		{
			mLuckySoulTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(lucky_soul));
			mLuckSoulRows = GetLuckySoulByGroupId(mLuckySoulGroupId);
			mLuckSoulTotalProbability = GetTotalProbability(mLuckSoulRows);
		}
		if (!Cyterix.InstanceService<BattleService>.IsNull())
		{
			// Arena battles get no lucky souls: the period handler is not attached there, and
			// OnUpdate checks the same condition.
			if (Cyterix.InstanceService<BattleContentService>.Instance.RegionalType != RegionalLevel.Arena)
			{
				Cyterix.InstanceService<BattleService>.Instance.OnChangePeriodHandle += OnChangePeriod;
			}

		}
	}

	protected override void OnCompDestroy()
	{
		Instance = null;
		if (!Cyterix.InstanceService<BattleService>.IsNull())
		{
			if (Cyterix.InstanceService<BattleContentService>.Instance.RegionalType != RegionalLevel.Arena)
			{
				Cyterix.InstanceService<BattleService>.Instance.OnChangePeriodHandle -= OnChangePeriod;
			}

		}
	}

	protected override void OnUpdate(float dt)
	{
		if (mCanUpdate && Cyterix.InstanceService<BattleContentService>.Instance.RegionalType != RegionalLevel.Arena && !mIsStop)
		{

			// After a successful generation the countdown stays negative, so no new soul spawns
			// until RecoverLuckySoul draws a fresh delay; it starts at zero, so the first eligible
			// frame generates at once.
			if (mGenerateTimeCountDown >= 0 && mLuckySoulCurrentGenerateNum < mLuckySoulMaxNum)
			{
				mGenerateTimeCountDown -= dt;
				if (mGenerateTimeCountDown < 0)
				{
					// A failed roll, a missing row or a missing path goes through
					// RecoverLuckySoul, which schedules the next attempt.
					if (!GenerateLuckSoul())
					{
						RecoverLuckySoul();
					}
					else
					{
								mIsWorking = true;
					}

					// Restarts the flight at the start of the new path.
					mCurrentDistCount = 0f;
				}
			}

			if (mAliveTimeCountDown >= 0)
			{
				UpdateLuckySoulPos(dt);
				mAliveTimeCountDown -= dt;
				if (mAliveTimeCountDown < 0)
				{
					// When alive time runs out the soul is sent off screen; mAliveTimeCountDown is
					// now negative, so the next branch keeps moving it.
					LuckySoulWithdraw();
				}
			}
			else if (mIsWithdrawing)
			{
				UpdateLuckySoulPos(dt);
			}

		}

	}


	private void OnChangePeriod(BattlePeriodType type)
	{
		if (type == BattlePeriodType.BattleEnd)
		{
			RecoverLuckySoul();
			mLuckySoulCurrentGenerateNum = 0;
		}

		if (type == BattlePeriodType.EnterBattle)
		{
			mLuckySoulOnWave = Cyterix.InstanceService<BattleService>.Instance.GetLuckSoulCreate(Cyterix.InstanceService<BattleService>.Instance.NowWave);
		}

		// Updates run only in the Battle, Lazy and Attack periods, and only once group rows and
		// the wave list are loaded; any other period pauses a live soul and hides it.
		mCanUpdate = (type == BattlePeriodType.Battle || type == BattlePeriodType.Lazy || type == BattlePeriodType.Attack) && mLuckSoulRows != null && mLuckySoulOnWave != null;
        if (mIsWorking)
        {
			mLuckySoulBtn.IsVisible = mCanUpdate;
            if (mFxObj != null)
            {
                mFxObj.SetActive(mCanUpdate);
            }
        }
		
    }

	private void OnLuckySoulPlayAnimFinish(Cyterix.GuiState state)
	{

		// These states are the appear animations started in GenerateLuckSoul as G12 plus
		// effect_lv; the button stays hidden until one of them finishes.
		if (state <= Cyterix.GuiState.G14 && state >= Cyterix.GuiState.G12)
		{
			mLuckySoulBtn.IsVisible = true;
		}
		// G21 and G23 are the collect animations started in OnLuckySoulPress, so the soul is
		// parked only after they finish.
		if (state == Cyterix.GuiState.G21 || state == Cyterix.GuiState.G23)
		{
			RecoverLuckySoul();
		}
	}

	private void OnLuckySoulPress(Cyterix.Button btn)
	{
		// Stops both the alive and the withdraw movement in OnUpdate and blocks a second press.
		mIsWithdrawing = false;
		mAliveTimeCountDown = -1;
		mLuckySoulBtn.IsEnable = false;

		if (mLuckySoulData != null)
		{
			switch (mLuckySoulData.attribute)
			{
				case lucky_soul.LuckySoulAttribute.recovery_hp_rate:
					mLuskySoulNumberEditText.Text = NameConvention.GetLuckySoulNumber(mLuckySoulData.value);
					mLuckySoulBtn.PlayEffectAnimation(Cyterix.GuiState.G23);
					break;
				case lucky_soul.LuckySoulAttribute.recovery_rp_rate:
					mLuckySoulBtn.PlayEffectAnimation(Cyterix.GuiState.G21);
					break;
				case lucky_soul.LuckySoulAttribute.add_coin_value:
					mLuckySoulBtn.PlayEffectAnimation(Cyterix.GuiState.G21);
					break;
				case lucky_soul.LuckySoulAttribute.add_gem_value:
					mLuckySoulBtn.PlayEffectAnimation(Cyterix.GuiState.G21);
					break;
				case lucky_soul.LuckySoulAttribute.increase_exp_rate:
					mLuckySoulBtn.PlayEffectAnimation(Cyterix.GuiState.G21);
					break;
				case lucky_soul.LuckySoulAttribute.increase_improve_rate:
					mLuckySoulBtn.PlayEffectAnimation(Cyterix.GuiState.G21);
					break;
				default:
					break;
			}
			if (!Cyterix.InstanceService<BattleService>.IsNull())
			{
				// The reward row is passed on at once, while the button stays on screen until its
				// collect animation ends.
				Cyterix.InstanceService<BattleService>.Instance.ReciveLuckySoul(mLuckySoulData);
			}
		}
	}

	private List<lucky_soul.row> GetLuckySoulByGroupId(int group_id)
	{
		// Returns null when there is no table or the group has no category; such results are not
		// cached, so a later call tries the lookup again.
		if (mLuckySoulTable == null) return null;

		if (mLuckySoulTableData.ContainsKey(group_id))
		{
			return mLuckySoulTableData[group_id];
		}
		var category = mLuckySoulTable.GetCategory(group_id);
		if (category != null)
		{
			var list = new List<lucky_soul.row>();
			foreach (lucky_soul.row v in category)
			{
				list.Add(v);
			}
			mLuckySoulTableData.Add(group_id, list);
			return list;
		}
		return null;
	}

	private int GetTotalProbability(List<lucky_soul.row> list)
	{
		if (list == null || list.Count == 0) return 0;
		int total = 0;
		for (int i = 0; i < list.Count; i++)
		{
			total += list[i].probability;
		}
		return total;
	}

	private lucky_soul.row GetLuckSoulRowByRandom()
	{
		if (mLuckSoulRows == null) return null;

		// Weighted pick: with weights 30, 50 and 20 and a draw of 65, 65-30=35 and then 35-50=-15,
		// so the second row is returned; if the draw never drops to zero or below, the result is
		// null.
		int probability = CyterixUtils.Random(1, mLuckSoulTotalProbability);
		for (int i = 0; i < mLuckSoulRows.Count; i++)
		{
			probability -= mLuckSoulRows[i].probability;
			if (probability <= 0)
			{
				return mLuckSoulRows[i];
			}
		}
		return null;
	}

	private void RecoverLuckySoul()
	{
		mIsWorking = false;

		// Draws the next spawn delay from the generation range; this is what lets the countdown in
		// OnUpdate fire again.
		mGenerateTimeCountDown = CyterixUtils.Random(mLuckySoulGenerateTime.x, mLuckySoulGenerateTime.y);
		mLuckySoulBtn.IsVisible = false;
		mLuckySoulBtn.IsEnable = false;
		mLuckySoulBtn.Pos = mRecoverPoint;
        if (mFxObj != null)
        {
            mFxObj.SetActive(false);
			mFxObj.transform.position = mRecoverPoint;
        }

        mIsWithdrawing = false;
		// Clearing the row makes a later press grant nothing.
		mLuckySoulData = null;
	}

	private bool GenerateLuckSoul()
	{
		// The roll is a percentage: with a rate of 30, a draw of 25 spawns and 31 does not;
		// mForSure uses 0, which passes for any rate of zero or more.
		int random = mForSure ? 0 : CyterixUtils.Random(1, 100);
		mForSure = false;
		if (random <= mLuckySoulGenerateRate)
		{
			mLuckySoulBtn.IsVisible = false;
			mLuckySoulData = (lucky_soul.row)mLuckySoulTable.Find(mLuckySoulOnWave[mLuckySoulCurrentGenerateNum]);
			// The count rises even if the row is missing or the path fails, so each attempt that
			// passes the roll uses one entry of the wave list and counts toward mLuckySoulMaxNum.
			mLuckySoulCurrentGenerateNum++;
			if (mLuckySoulData != null)
			{
                // Coin rows and attribute value 0 pick an icon state offset by 10 per effect
                // level, e.g. effect_lv 2 adds 20; other attributes use one state per attribute.
                if (mLuckySoulData.attribute == lucky_soul.LuckySoulAttribute.add_coin_value || mLuckySoulData.attribute == 0)
                {
                    mLuckySoulContentImg.PlayEffectAnimation((Cyterix.GuiState)((int)Cyterix.GuiState.G12 + (int)mLuckySoulData.attribute + 10 * (int)mLuckySoulData.effect_lv));
                }
                else
                {
                    mLuckySoulContentImg.PlayEffectAnimation((Cyterix.GuiState)((int)Cyterix.GuiState.G12 + (int)mLuckySoulData.attribute));
                }
                // When this appear animation finishes, OnLuckySoulPlayAnimFinish makes the button
                // visible.
                mLuckySoulBtn.PlayEffectAnimation((Cyterix.GuiState)((int)Cyterix.GuiState.G12 + (int)mLuckySoulData.effect_lv));
				if (!SetLuckySoulPath()) return false;
                if (mFxObj == null)
                {
                    // The effect is created once and then reused; its render queue is set one
                    // below the soul image, and it and its direct children are put on layer 8.
                    mFxObj = Cyterix.InstanceService<Cyterix.FxService>.Instance.CreateFx("luckysoul", "p_e_luckysoul001", null);
                    FxComponent fx = mFxObj.GetComponent<FxComponent>();
                    fx.SetRenderQueue(mLuckySoulImg.RenderQueue - 1 );
                    mFxObj.layer = 8;
                    for (int i = 0; i < mFxObj.transform.childCount; i++)
                        {
                        mFxObj.transform.GetChild(i).gameObject.layer = mFxObj.layer;
                    }
                }
                else
                {
                    mFxObj.SetActive(true);
                }

                mAliveTimeCountDown = CyterixUtils.Random(mLuckySoulAliveTime.x, mLuckySoulAliveTime.y);
				mLuckySoulBtn.IsEnable = true;
				return true;
			}
		}
		return false;

	}


	private Vector2 GetRandomAllowPos()
	{
		Vector2 pos = Vector2.zero;
		// Keeps the whole button inside the panel: x ranges from 0 to the panel width minus the
		// button width, and y likewise.
		pos.x = CyterixUtils.Random(0f, mUI.Size.x - mLuckySoulBtn.Size.x);
		pos.y = CyterixUtils.Random(0f, mUI.Size.y - mLuckySoulBtn.Size.y);
		return pos;
	}

	private bool SetLuckySoulPath()
	{
		// The curve object and the pool parent are looked up once by name; if either is missing,
		// no path is built and generation fails.
		if (mPath == null)
		{
			mPath = GameObject.Find("LuckySoul_Curve");
			if (mPath == null)
			{
				return false;
			}
			mFollowCurve = mPath.AddComponent<FollowCurve>();
			Curve curve = mPath.GetComponent<Curve>();
			curve.enabled = false;
			mFollowCurve.SetCurve(curve);
			// Child 0 is the fixed start point; RecoverPathPoint never removes it.
			mFirstPoint = mPath.transform.GetChild(0).gameObject;
		}
		if (mRecoverPath == null)
		{
			mRecoverPath = GameObject.Find("Root_LuckySoul_Curve");
			if (mRecoverPath == null)
			{
				return false;
			}
		}

		RecoverPathPoint();
		mTotalDist = 0;
		mFirstPoint.transform.position = GetRandomAllowPos();
		GameObject lastPoint = mFirstPoint;
		GameObject nextPoint = null;
		// Adds random points until the summed straight-line length reaches mMinDist, e.g. hops of
		// about 500 need about six points for 3000; pooled points are used before new ones are
		// made.
		while (mTotalDist < mMinDist)
		{
			if (mPathPointRecoverList.Count > 0)
			{
				nextPoint = mPathPointRecoverList[0];
				mPathPointRecoverList.RemoveAt(0);

			}
			else
			{
				nextPoint = new GameObject();
			}
			nextPoint.transform.parent = mPath.transform;
			nextPoint.transform.position = GetRandomAllowPos();
			mTotalDist += Vector2.Distance(lastPoint.transform.position, nextPoint.transform.position);
			lastPoint = nextPoint;
		}
		SetLuckySoulPos(0f);
		mFollowCurve.UpdateCurvePosition();
		return true;
	}

	private void RecoverPathPoint()
	{

		// Reparenting a point removes it from mPath's children, so child 1 is always the next one,
		// and the loop ends when only the start point is left.
		while (mPath.transform.childCount > 1)
		{
			GameObject old = mPath.transform.GetChild(1).gameObject;
			old.transform.parent = mRecoverPath.transform;
			mPathPointRecoverList.Add(old);
		}


	}

	/// <summary>
	/// 移动飞行物到指定点
	/// </summary>
	private void UpdateLuckySoulPos(float dt)
	{


		Vector2 oldPos = Vector2.zero;
		oldPos.x = mLuckySoulBtn.Pos.x;


		// Distance grows by mSpeed times dt, e.g. 200 × 0.02 = 4, and the fraction is measured
		// against the length set by SetLuckySoulPath or LuckySoulWithdraw.
		mCurrentDistCount += dt * mSpeed;
		float percent = mCurrentDistCount / mTotalDist;

		SetLuckySoulPos(percent);
        if (mFxObj != null)
        {
			mFxObj.transform.position = mLuckySoulBtn.transform.position;
		}

		// Tilts the image -30 when it moved right and +30 otherwise, including when it did not
		// move.
		if (mLuckySoulBtn.Pos.x > oldPos.x)
        {
            mLuckySoulImg.Rotation = new Vector3(0, 0, -30);
        }
        else
        {
            mLuckySoulImg.Rotation = new Vector3(0, 0, 30);
        }
		// Only the withdraw flight ends here; the alive flight ends through its countdown instead.
		if (mIsWithdrawing && percent >= 1f) RecoverLuckySoul();

	}

	private void SetLuckySoulPos(float precent)
	{



		mLuckySoulBtn.Pos = mFollowCurve.GetPosition(precent);
	}

	private void LuckySoulWithdraw()
	{

		// Rebuilds the curve as a single segment from the current position to an off-screen
		// target, and sets mTotalDist to that segment's length, so the flight ends after length /
		// mSpeed.
		RecoverPathPoint();
		mFirstPoint.transform.position = mLuckySoulBtn.Pos;
		GameObject nextPoint = null;
		if (mPathPointRecoverList.Count > 0)
		{
			nextPoint = mPathPointRecoverList[0];
			mPathPointRecoverList.RemoveAt(0);

		}
		else
		{
			nextPoint = new GameObject();
		}
		nextPoint.transform.parent = mPath.transform;
		nextPoint.transform.position = GetRandomWithdrawPos();
		mTotalDist = Vector2.Distance(mFirstPoint.transform.position, nextPoint.transform.position);
		mIsWithdrawing = true;
		mCurrentDistCount = 0f;
		mFollowCurve.UpdateCurvePosition();

	}

	private Vector2 GetRandomWithdrawPos()
	{
		Vector2 pos = Vector2.zero;
		Vector2 mStartPos = Vector2.zero;
		// Half of size plus position serves as the panel's centre line; the target stays on the
		// same side of it, vertically, as the soul.
		mStartPos.x = (mUI.Size.x + mUI.Pos.x) / 2;
		mStartPos.y = (mUI.Size.y + mUI.Pos.y) / 2;
		if (mLuckySoulBtn.Pos.y <= mStartPos.y)
		{
			pos.y = CyterixUtils.Random(-250f, mStartPos.y);
		}
		else
		{
			pos.y = CyterixUtils.Random(mStartPos.y, mStartPos.y * 2);
		}
		// Below -117 the exit x is random across the soul's side, extended 250 past it; otherwise
		// x is fixed 250 beyond the left or right. E.g. a 1280×720 panel at 0 gives a centre of
		// (640, 360), and a soul at (900, 500) exits with y between 360 and 720 and x = 1530.
		if (pos.y < -117)
		{
			if (mLuckySoulBtn.Pos.x <= mStartPos.x)
			{
				pos.x = CyterixUtils.Random(-250f, mStartPos.x);
			}
			else
			{
				pos.x = CyterixUtils.Random(mStartPos.x, mStartPos.x * 2 + 250);
			}
		}
		else
		{
			if (mLuckySoulBtn.Pos.x <= mStartPos.x)
			{
				pos.x = -250;
			}
			else
			{
				pos.x = mStartPos.x * 2 + 250;
			}
		}
		return pos;
	}

	public void StopLuckySoul()
	{
		// Freezes all updates, countdowns included, so a live soul halts in place until
		// GenerateLuckySoulImmediately clears the flag.
		mIsStop = true;
	}

	public void GenerateLuckySoulImmediately()
	{
		mForSure = true;
		// A zero countdown passes the check in OnUpdate and fires on the next update, provided
		// updates are enabled and the battle cap is not reached.
		mGenerateTimeCountDown = 0f;
		mIsStop = false;
	}
}
