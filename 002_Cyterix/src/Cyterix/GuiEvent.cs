/*
 * Holds a named GUI event that, when fired by index, first builds any queued layouts and then runs
 * the property-setting triggers registered for that index. Queued layouts are built only by the
 * first firing that finds them pending, and the queue is then dropped. Each Trigger finds a widget
 * by name, converts its string value to the property's type once, and sets it. Every firing that
 * is not blocked is reported to GuiService with the event name and index.
 */
namespace Cyterix
{
	using System.Security;
	using CyterixSTL;

	/// <summary>
	/// Gui的事件，可用来控制界面的flow变化
	/// Event几个注意事项（1.2/20150611）
	/// 1、事件可绑定触发器，也可以挂载新创建的控件层级，每个Event下可带多个触发器和新控件层级。
	/// 2、gui可绑定多个Event，绑定的Event将存放在当前Gui层级
	/// 3、一个Event可重复触发，而且功能叠加
	/// 4、在layout-constrol中加入event触发器
	/// 5、在layout中创建的新控件将会被挂载在子层级的parent下
	/// </summary>
	public class GuiEvent
	{
		// 事件的父UI，可为null
		private BaseUI mParentUI;

		/// <summary>
		/// Sent to GuiService together with the index on each firing.
		/// </summary>
		private string mName;

		/// <summary>
		/// Null until a layout is queued, and null again once CreateUI has built them, so each
		/// queued layout is built only once.
		/// </summary>
		private List<WaitCreateLayout> mWaitCreateLayouts;

		/// <summary>
		/// One index may hold several triggers, and all of them run when that index fires.
		/// </summary>
		private MultiMap<int, Trigger> mTriggers;

		/// <summary>
		/// These indexes block a firing only while layouts are still pending; after CreateUI has
		/// run they no longer stop anything.
		/// </summary>
		private List<int> mCanIngoreTriggerIds;

		/// <summary>
		/// Holds the last non-null UI that CreateUI built; TriggerEvent returns it even on later
		/// calls that build nothing.
		/// </summary>
		private BaseUI mCurrentUI;

		/// <summary>
		/// 设置父UI
		/// </summary>
		/// <param name="parent"></param>
		public void SetParentUI(BaseUI parent)
		{
			mParentUI = parent;
		}

		/// <summary>
		/// 事件名称
		/// </summary>
		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		/// <summary>
		/// 创建等待创建的Layout
		/// </summary>
		public void AddWaitCreateLayout(string filename, SecurityElement xml,
										BaseUI parent, string rootName, GuiLayer layer)
		{
			// All five fields are assigned before the struct local is used, as definite assignment
			// requires.
			WaitCreateLayout l;
			l.filename = filename;
			l.xml = xml;
			l.parent = parent;
			l.rootName = rootName;
			l.layer = layer;

			if (null == mWaitCreateLayouts)
				mWaitCreateLayouts = new List<WaitCreateLayout>();
			mWaitCreateLayouts.Add(l);
		}

		/// <summary>
		/// 添加触发器
		/// </summary>
		public void AddTrigger(int idx, string ui, string key, string value, bool can_ignore)
		{
			// Triggers without a target name or property name are dropped silently.
			if (string.IsNullOrEmpty(ui) || string.IsNullOrEmpty(key))
				return;

			if (null == mTriggers)
				mTriggers = new MultiMap<int, Trigger>();
			mTriggers.Add(idx, new Trigger(ui, key, value));

			if (can_ignore)
			{
				if (null == mCanIngoreTriggerIds)
					mCanIngoreTriggerIds = new List<int>();
				// Keeps each index in the list only once.
				if (!mCanIngoreTriggerIds.Contains(idx))
					mCanIngoreTriggerIds.Add(idx);
			}
		}

		/// <summary>
		/// 事件触发
		/// </summary>
		public BaseUI TriggerEvent(int idx, bool isUseComponent = true)
		{
			if (null != mWaitCreateLayouts)
			{
				// An ignorable index returns null here, before anything is built, any trigger runs
				// or GuiService is notified.
				if (null != mCanIngoreTriggerIds && mCanIngoreTriggerIds.Contains(idx))
					return null;

				CreateUI(isUseComponent);
				// New widgets were just added, so depth order is rebuilt before the triggers run.
				InstanceService<GuiService>.Instance.SortUiDepth();
			}

			if (null != mTriggers && mTriggers.ContainsKey(idx))
			{
				foreach (var trigger in mTriggers[idx])
				{
					trigger.Run(mParentUI);
				}
			}

			//-- 通知guimerge记录
			if (!InstanceService<GuiService>.IsNull())
			{
				InstanceService<GuiService>.Instance._OnGuiEffectTriggered(Name, idx);
			}

			return mCurrentUI;
		}


		/// <summary>
		/// 创建功能界面
		/// </summary>
		public void CreateUI(bool isUseComponent = true)
		{
			bool _;
			// Needs mWaitCreateLayouts to be non-null; TriggerEvent checks this before calling.
			foreach (var l in mWaitCreateLayouts)
			{
				if (null != l.parent)
					l.parent.SetParseStart();

				var ui = InstanceService<LayoutService>.Instance.ParseSingleLayout(l.filename, l.xml,
					l.parent, l.rootName, null, isUseComponent, l.layer, out _);

				if (null != l.parent)
					l.parent._SetParseEnd();
				if (null != l.parent && null != ui)
					ui.SetParseEnd(true);

				if (null != ui)
				{
					mCurrentUI = ui;
				}
			}

			// Dropping the queue keeps later firings from building the same layouts again.
			mWaitCreateLayouts = null;
		}

		/// <summary>
		/// 触发器
		/// </summary>
		private class Trigger
		{
			private readonly string mActiveUiName = "";

			private readonly string mPropertyName = "";

			private readonly string mPorpertyValue = "";

			private BaseUI mActiveUi;
			private CyterixProperty mProperty;
			private object mValue;


			public Trigger(string ui, string key, string value)
			{
				mActiveUiName = ui;
				mPropertyName = key;
				mPorpertyValue = value;
			}

			public BaseUI ActiveUi
			{
				get { return mActiveUi; }
			}

			public void Run(BaseUI parentUI)
			{
				// A non-null parent re-resolves the target on every run; a null parent keeps the
				// widget found on an earlier run.
				if (null != parentUI)
					mActiveUi = parentUI.GetChild(mActiveUiName);

				if (null == mActiveUi && !InstanceService<GuiService>.IsNull())
					mActiveUi = InstanceService<GuiService>.Instance.GetWidget(mActiveUiName);

				if (null == mActiveUi)
					return;

				// The property is created once, for the widget found on the first run that gets
				// this far, and is reused on later runs.
				if (null == mProperty)
					mProperty = new CyterixProperty(mActiveUi, mPropertyName);
				if (mProperty.IsNull)
				{
					return;
				}

				if (null == mValue)
				{
					// The converted value is cached; if conversion returns null, nothing is set
					// and the next run tries again.
					mValue = CyterixConvert.ToProperty(mProperty.ValueType(), mPorpertyValue);
					if (null == mValue)
					{
						return;
					}
				}
				mProperty.Set(mValue);
			}
		}

		private struct WaitCreateLayout
		{
			public string filename;
			public SecurityElement xml;
			public BaseUI parent;
			public string rootName;
			public GuiLayer layer;
		}
	}
}
