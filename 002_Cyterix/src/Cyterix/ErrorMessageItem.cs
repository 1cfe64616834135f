/*
 * Fills a floating message item from its ItemData. On each refresh it plays the data's GuiState
 * effect on the parent BaseUI, then copies the text and effect to every child EditText.
 */
namespace Cyterix
{
	public class ErrorMessageItem : CyterixComponent
	{
		public class ItemData
		{
			private string mText = "";
			private GuiState mState = GuiState.custom_01;
			
			public ItemData()
			{
				
			}
			
			public ItemData(string text)
			{
                mText = text;
			}
			
			public string Text
		    {
				get
				{
					return mText;
				}
				set
				{
					mText = value;
				}
			}
			public GuiState GuiState
			{
				get
				{
					return mState;
				}
				set
				{
					mState = value;
				}
			}
		}
		
		private EditText[] mEditTexts;
		
		/// <summary>
		/// Requires a FloatMessageItem on this object and a BaseUI on the parent. The child
		/// EditTexts are collected once here.
		/// </summary>
		protected override void OnInit() 
		{
			FloatMessageItem floatMessageItem = GetComponent<FloatMessageItem>();
			floatMessageItem.OnRefreshUserData = OnRefreshUserData;
			mEditTexts = GetComponentsInChildren<EditText>();
		}
		
		private void OnRefreshUserData(object userData)
		{
			ItemData itemData = userData as ItemData;
			BaseUI baseUI = transform.parent.GetComponent<BaseUI>();
			baseUI.PlayEffectAnimation(itemData.GuiState);
			
			if(mEditTexts != null)
			{
				foreach(EditText editText in mEditTexts)
				{
					editText.Text = itemData.Text;
					editText.PlayEffectAnimation(itemData.GuiState);
				}
			}
		}
	}	
}
