/*
 * Shows floating buff text in battle, with one pool of preloaded layouts for the player's side and
 * one for the enemy's. ShowMessage sends each message by target type to that side's
 * BattleBuffMessage. That pool takes the next slot in round-robin order, sets its text and makes
 * it visible, then shifts every older entry still playing by one UI height so the messages stack.
 * When a slot's UI is hidden, its MessageData marks itself complete, has the pool recheck whether
 * all slots are done, and clears its offset.
 */
using Cyterix;
using CyterixSTL;
using UnityEngine;

//持續技能表現需求
public class BattleBuffMessageService : InstanceService<BattleBuffMessageService>
{
    //自身訊息結構
    BattleBuffMessage mSelfMessage;
    //敵方訊息結構
    BattleBuffMessage mEnemyMessage;
    //訊息結構
    public class MessageData
    {
        //播放完成回傳
        public delegate void OnPlayCompleteFunPtr();
        //特效播放機制
        BaseUI mUI;
        //文字UI
        EditText mTextUI;
        //播放完成
        bool mIsPlayComplete = true;
        //特效播放機制
        public BaseUI UI
        {
            get { return mUI; }
            set
            {
                mUI = value;
                if (mUI != null)
                {
                    // Assigning a UI also subscribes OnVisibleChange, so hiding that UI is the
                    // only path in this class that marks the slot complete again.
                    mUI.OnVisibleChange = OnVisibleChange;
                }
            }
        }
        //文字UI
        public EditText TextUI
        {
            get { return mTextUI; }
            set { mTextUI = value; }
        }
        //播放完成
        public bool IsPlayComplete
        {
            get { return mIsPlayComplete; }
            set { mIsPlayComplete = value; }
        }
        //播放完成回傳
        public OnPlayCompleteFunPtr OnPlayComplete;
        //設置文字
        public void SetText(string text)
        {
            if (TextUI != null)
            {
                TextUI.Text = text;
            }
        }
        //設置座標
        public void SetPos(Vector2 pos)
        {
            if (mUI != null)
            {
                mUI.Pos = pos;
            }
        }
        //往上移
        public void UpPos()
        {
            if (mUI != null)
            {
                Vector2 oppositePos = mUI.AnimOppositePos;
                // Each call moves the animation offset by one UI height in negative y; with Size.y
                // 40, an offset at y 0 becomes -40, and a second newer message makes it -80.
                oppositePos.y -= mUI.Size.y;
                mUI.AnimOppositePos = oppositePos;
            }
        }
        //還原初始值
        void Reset()
        {
            if (mUI != null)
            {
                // Clears the offset built up by UpPos, so the slot starts from its base position
                // when it is reused.
                mUI.AnimOppositePos = Vector2.zero;
            }
        }
        //播放效果
        public void PlayEffect()
        {
            if (mUI == null)
            {
                return;
            }

            mUI.IsVisible = true;
        }
        //顯示變更
        void OnVisibleChange(BaseUI ui, bool isVisible)
        {
            if(isVisible == false)
            {
                // The slot is marked complete before OnPlayComplete runs, so the pool's
                // CheckAllPlayComplete already counts it as finished; the offset is cleared
                // afterwards.
                mIsPlayComplete = true;
                if(OnPlayComplete != null)
                {
                    OnPlayComplete();
                }

                Reset();
            }
        }
    }
    //Message表現結構
    public class BattleBuffMessage
    {
        //使用中的Ui數量
        int mCurrentUseUINum = 0;
        //所有Ui
        List<MessageData> mTotalUIList = new List<MessageData>();
        //使用中的Ui
        List<MessageData> mUseUIList = new List<MessageData>();
        //文字UI資料夾
        string mFileName = string.Empty;
        //文字Ui
        string mTextName = string.Empty;
        //全部訊息播放完成
        bool mIsAllEffectPlayComplete = true;

        public BattleBuffMessage(string fileName, string textName, int createCount)
        {
            mFileName = fileName;
            mTextName = textName;

            SetEffectUI(createCount);
        }

        //全部訊息播放完成
        public bool IsAllEffectPlayComplete
        {
            get { return mIsAllEffectPlayComplete; }
            set { mIsAllEffectPlayComplete = value; }
        }
        //創建特效UI
        void SetEffectUI(int num)
        {
            MessageData data = null;
            for (int i = 1; i <= num; i++)
            {
                // Layouts are named "1" to num, one per slot, and each text child is found by the
                // path given to the constructor.
                var ui = LayoutService.Instance.LoadLayout(mFileName, null, i.ToString(), GuiLayer.UI1);
                data = new MessageData();
                data.UI = ui;
                data.TextUI = (EditText)ui.GetChild(mTextName);
                // Each slot reports back to this pool when hidden, so the pool's all-complete flag
                // follows its slots.
                data.OnPlayComplete = () => { CheckAllPlayComplete(); };
                mTotalUIList.Add(data);
            }
        }
        //取得空閒的特效UI
        MessageData GetFreeEffectUI()
        {
            MessageData data = null;

            // Slots are handed out in round-robin order whether or not the chosen one is still
            // playing, so a busy slot is reused with new text.
            data = mTotalUIList[mCurrentUseUINum];
            data.IsPlayComplete = false;
            // The chosen slot is now incomplete, so this call only sets the all-complete flag to
            // false and leaves the index unchanged.
            CheckAllPlayComplete();

            mCurrentUseUINum++;
            // With 6 slots, the sixth call in a row hands out index 5, wraps the index to 0 and
            // logs that the pool ran out.
            if (mCurrentUseUINum >= mTotalUIList.Count)
            {
                mCurrentUseUINum = 0;
                CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Normal, "Get free effect fail !!  Get effect num > free ui count");
            }

            return data;
        }
        //檢查全部訊息是否播放完成
        void CheckAllPlayComplete()
        {
            for (int i = 0, count = mTotalUIList.Count; i < count; i++)
            {
                if (mTotalUIList[i].IsPlayComplete == false)
                {
                    mIsAllEffectPlayComplete = false;
                    return;
                }
            }

            // The index returns to the first slot only once every slot has finished.
            mCurrentUseUINum = 0;
            mIsAllEffectPlayComplete = true;
        }
        //顯示訊息
        public void ShowMessage(string message)
        {
            MessageData data = GetFreeEffectUI();
            data.SetText(message);
            data.PlayEffect();
            // Keep only entries still playing, dropping any earlier copy of the reused slot.
            List<MessageData> activeList = new List<MessageData>();
            for (int i = 0; i < mUseUIList.Count; i++)
            {
                if (mUseUIList[i].IsPlayComplete == false && mUseUIList[i] != data)
                {
                    activeList.Add(mUseUIList[i]);
                }
            }
            mUseUIList = activeList;
            // The new entry goes last, so it is the only one not shifted; with three entries
            // playing, the two older ones each get one more UpPos step.
            mUseUIList.Add(data);

            if (mUseUIList.Count > 1)
            {
                for (int i = 0; i < mUseUIList.Count - 1; i++)
                {
                    mUseUIList[i].UpPos();
                }
            }
        }
    }
    public class BuffMessage
    {
        public EffectTargetType effectTargetType;
        public string message;
    }
    //訊息集合
    List<BuffMessage> mBuffMessageList = new List<BuffMessage>();

    //初始化
    protected override void OnInit()
    {
        // Each side gets six preloaded slots, so up to six of its messages can be on screen before
        // the oldest slot is reused.
        mSelfMessage = new BattleBuffMessage("BuffMessage_Self", "Event_buff01/Event_buff01_ui/Event_buff01_text", 6);
        mEnemyMessage = new BattleBuffMessage("BuffMessage_Enemy", "Event_buff02/Event_buff02_ui/Event_buff02_text", 6);
    }
    //顯示訊息
    public void ShowMessage()
    {
        // Queued messages are shown in insertion order, and the queue is then emptied so each one
        // is shown only once.
        for (int i = 0, count = mBuffMessageList.Count; i < count; i++)
        {
            ShowMessage(mBuffMessageList[i].effectTargetType, mBuffMessageList[i].message);
        }

        mBuffMessageList.Clear();
    }
    //顯示訊息
    public void ShowMessage(EffectTargetType targetType, string message)
    {
        switch (targetType)
        {
            // Only self and enemy targets are shown; any other EffectTargetType value is ignored.
            case EffectTargetType.self: mSelfMessage.ShowMessage(message); break;
            case EffectTargetType.enemy: mEnemyMessage.ShowMessage(message); break;
        }
    }
}
