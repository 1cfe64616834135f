/*
 * Drives the effects and animation of an object by state index. OnInit fills empty per-effect
 * parent, position and loop arrays with defaults, splits the comma-separated effect index lists,
 * asks FxService to create each effect under a generated key, and looks up its FxComponent under a
 * child named "Fx_" plus that key. ChangeActionType and EnableStaticFx calls made before OnInit
 * finishes are stored and replayed at its end. Work then stops the previous state's effects, plays
 * the new state's effects and starts the state's animation clip.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Cyterix
{
	public class ControlStateComp : CyterixComponent
	{
		/// <summary>
		/// The numeric value of each entry is the state index, and ChangeActionType(string) matches
		/// the entry names.
		/// </summary>
		public enum State : int
		{
			idle,
			active
		}

		/// <summary>
		/// The state indexes a viewer switches between with ChangeActionType.
		/// </summary>
		public enum ActionType : int
		{
			Idle,
			Standby,
			Active
		}

		/// <summary>
		/// 狀態名稱,對應動畫、特效與轉變
		/// </summary>
		/// <example>private enum State:int{ idle, active, attack, ...}</example>
		public State[] _States = new State[]{State.idle, State.active};

		#region 動畫 Animation 設定
		public float _Speed = 1;
		#endregion

		#region 特效 FX 設定
		/// <summary>
		/// _Parent[i] and _Position[i] belong to the prefab at _FxPrefabName[i].
		/// </summary>
		public string[] _FxPrefabName;
		public string[] _Parent;
		public Vector3[] _Position;
		/// <summary>
		/// Entry s lists comma-separated prefab indexes to play in state s, for example "0,2".
		/// </summary>
		public string[] _StateForFx;
		public string _StaticFx;
		#endregion

		#region 共用的設定
		/// <summary>
		/// When true, leaving a state calls QuickStop on its effects; otherwise Stop is called.
		/// </summary>
		public bool _QuickStop;

		/// <summary>
		/// Clip name per state index, where an empty string plays no animation; _Loop[s] is the
		/// wrap mode for state s.
		/// </summary>
		public string[] _StateForAnim;
		public WrapMode[] _Loop;

		/// <summary>
		/// Zero selects the PlayAnimation overload without a blend length.
		/// </summary>
		public float _BlendLength;
		#endregion

		#region 內部變數
		/// <summary>
		/// A value of -1 means no state yet, and Work compares these two to skip repeated states.
		/// </summary>
		private int mState = -1;
		private int mBeforeState = -1;
		private int mOnInitState = -1;
		/// <summary>
		/// Defaults to true so that OnInit starts the static effects unless they were switched off
		/// before it ran.
		/// </summary>
		private bool mEnableStaticFx = true;

		private CyterixSTL.Dictionary<string, FxComponent> mFxDictionary;
		private AnimationPlayer mAnimPlayer;
		#endregion

		private string[] mFxServiceKey;
		private string[][] mFxStateIndex;

		private bool mInitFinal = false;
		private string[] mStaticFx;

		#region 內建函式

		protected override void OnConstructor()
		{
			mFxDictionary = new CyterixSTL.Dictionary<string, FxComponent>();
			mAnimPlayer = GetComponent<AnimationPlayer>();
		}

		/// <summary>
		/// Releases every effect key this component registered, but only while the FxService
		/// instance still exists.
		/// </summary>
		protected override void OnCompDestroy()
		{
			if(!InstanceService<FxService>.IsNull() && mFxServiceKey != null){
				for(int i = 0; i < mFxServiceKey.Length; ++i){
					InstanceService<FxService>.Instance.RemoveKey(mFxServiceKey[i]);
				}
			}
		}

		protected override void OnInit()
		{
			// Defaults are sized to match _FxPrefabName or _StateForAnim.
			if(_Parent.Length == 0) ParentInit();
			if(_Position.Length == 0) PositionInit();
			if(_Loop.Length == 0) LoopInit();

			// ============================

			// 轉開StaticFx的Index
			if(_StaticFx != ""){
				mStaticFx = _StaticFx.Split(new char[]{','});
			}

			// 轉開等待執行的StateForFx
			mFxStateIndex = new string[_StateForFx.Length][];
			for(int i = 0; i < _StateForFx.Length; ++i){
				string[] temp = _StateForFx[i].Split(new char[]{','});

				mFxStateIndex[i] = new string[temp.Length];
				for(int j = 0; j < temp.Length; ++j){
					mFxStateIndex[i][j] = temp[j];
				}
			}

			// ============================

			// 建立特效並取得Key
			mFxServiceKey = new string[_FxPrefabName.Length];
			for(int i = 0; i < _FxPrefabName.Length; ++i){
				Transform parent;
				// A parent name equal to this object's name attaches the effect to this transform.
				if(name == _Parent[i]){
					parent = transform;
				}else{
					parent = FindChild(transform, _Parent[i]);
				}

				// Adding a new GUID keeps keys unique across objects that share a name.
				string fxKey = name + System.Guid.NewGuid();
				InstanceService<FxService>.Instance.CreateFx(fxKey, _FxPrefabName[i], parent, _Position[i]);

				mFxServiceKey[i] = fxKey;
			}

			// 取得FxComponent
			for(int i = 0; i < mFxServiceKey.Length; ++i){
				Transform fxTags = FindChild(transform, "Fx_"+mFxServiceKey[i]);

				// If the child or its FxComponent is missing, the key stays out of mFxDictionary
				// and Work skips that effect.
				FxComponent fxComp = fxTags != null ? fxTags.GetComponent<FxComponent>() : null;

				if(fxComp == null){
					CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, name + " Fx_" + mFxServiceKey[i] + " can't find FxComponent or can't find Fx_" + mFxServiceKey[i]);
					continue;
				}

				mFxDictionary.Add(mFxServiceKey[i], fxComp);
			}

			// This is set before the replay so the replayed calls run instead of being deferred
			// again.
			mInitFinal = true;

			// 如果有提早呼叫狀態轉換 則使用提早指定的狀態
			if(mOnInitState != -1) ChangeActionType(mOnInitState);

			// 如果有提早呼叫關閉靜態特效，則使用最新的狀態
			if(mEnableStaticFx) EnableStaticFx(true);
		}

		#endregion

		/// <summary>
		/// Before init, even an out-of-range index is stored; it is only rejected when replayed at
		/// the end of OnInit.
		/// </summary>
		public void ChangeActionType(int state)
		{
			if(_States.Length == 0) {
				CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, name + " doesn't have states.");
				return;
			}

			if(!mInitFinal){
				mOnInitState = state;
				CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, name + " is not ready for ChangeActionType.");
				return;
			}

			if(state >= _States.Length || state < 0) {
				CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, name + " doesn't have this state: " + state);
				return;
			}

			mState = state;
			Work();
		}

		/// <summary>
		/// Matching is exact, so "Idle" does not match idle. No match forwards -1, which logs a
		/// warning or, before init, clears any pending state.
		/// </summary>
		public void ChangeActionType(string state)
		{
			if(_States.Length == 0) return;

			bool success = false;

			foreach(State name in _States)
			{
				if(state.Equals(name.ToString()))
				{
					ChangeActionType((int)name);
					success = true;

					break;
				}
			}

			if(!success) ChangeActionType(-1);
		}

		#region Private Function

		/// <summary>
		/// Only a real change does work, so repeating the current state does nothing.
		/// </summary>
		private void Work()
		{
			if(mBeforeState != mState)
			{
				#region Fx
				// 關閉以前的狀態對應的特效
				if(mFxStateIndex != null && mFxStateIndex.Length > 0){
					if(mBeforeState != -1){
						for(int i = 0; i < mFxStateIndex[mBeforeState].Length; ++i){
							if(mFxStateIndex[mBeforeState][i] != ""){
								if(!mFxDictionary.ContainsKey(mFxServiceKey[int.Parse(mFxStateIndex[mBeforeState][i])])) continue;
								if(_QuickStop){
									mFxDictionary[mFxServiceKey[int.Parse(mFxStateIndex[mBeforeState][i])]].QuickStop();
								}else{
									mFxDictionary[mFxServiceKey[int.Parse(mFxStateIndex[mBeforeState][i])]].Stop();
								}
							}
						}
					}

					for(int i = 0; i < mFxStateIndex[mState].Length; ++i){
						string index = mFxStateIndex[mState][i];

						if(index != ""){
							int fxIndex = CyterixConvert.ToInt(index);
							if(fxIndex >= mFxServiceKey.Length) {
								CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, name + " ControlStateComp mFxServiceKey.Length < " + fxIndex + " mState= " + mState + " i= " + i);
								continue;
							}

							string key = mFxServiceKey[fxIndex];

							if(!mFxDictionary.ContainsKey(key)){
								CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, name + " ControlStateComp mFxDictionary " + key + " is not exist.");
								continue;
							}

							mFxDictionary[key].Play();
						}
					}
				} // if Fx
				#endregion
				
				#region 動畫
				// Animation plays only when _StateForAnim has exactly one entry per state; errors
				// such as a short _Loop are caught and logged.
				if(_StateForAnim.Length == _States.Length && _StateForAnim[mState] != ""){
					try{
						if(mAnimPlayer == null){
							CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, name + " play " + _StateForAnim[mState] + " animation without AnimationPlayer!!!");
						}else{
							if(_BlendLength != 0)
								mAnimPlayer.PlayAnimation(_StateForAnim[mState], _Speed, _Loop[mState], _BlendLength);
							else
								mAnimPlayer.PlayAnimation(_StateForAnim[mState], _Speed, _Loop[mState]);
						}
					}catch(System.Exception e){
						CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, name + " PlayAnimation mState " + mState + " _StateForAnim " + (mState < _StateForAnim.Length ? _StateForAnim[mState] : "null") + " _Loop " + (mState < _Loop.Length ? _Loop[mState].ToString() : "null") + " _BlendLength " + _BlendLength + "\n" + e.Message);
					}
				}
				#endregion
			}

			mBeforeState = mState;
		}

		private void ParentInit()
		{
			_Parent = new string[_FxPrefabName.Length];
			for(int i = 0; i < _FxPrefabName.Length; ++i)
				_Parent[i] = name;
		}

		private void PositionInit()
		{
			_Position = new Vector3[_FxPrefabName.Length];
			for(int i = 0; i < _FxPrefabName.Length; ++i)
				_Position[i] = Vector3.zero;
		}

		private void LoopInit()
		{
			_Loop = new WrapMode[_StateForAnim.Length];
			for(int i = 0; i < _StateForAnim.Length; ++i)
				_Loop[i] = WrapMode.Default;
		}

		#endregion

		/// <summary>
		/// Before init, only the latest requested value is kept. After init, each _StaticFx index
		/// is mapped to its key and started or stopped, and indexes that fail to parse or are out
		/// of range are logged and skipped.
		/// </summary>
		public void EnableStaticFx(bool isVisible)
		{
			if(!mInitFinal){
				mEnableStaticFx = isVisible;
				return;
			}

			if(mStaticFx != null && mStaticFx.Length > 0){
				foreach(string fxIndex in mStaticFx){
					string fxKey = "";
					if(fxIndex != ""){
						try{
							fxKey = mFxServiceKey[int.Parse(fxIndex)];
						}catch(Exception e){
							CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, e.Message + "[" + name + "]: StaticFx: " + fxIndex);
							continue;
						}
					}

					if(fxKey != ""){
						if(isVisible){
							InstanceService<FxService>.Instance.StartFx(fxKey);
						}else{
							InstanceService<FxService>.Instance.StopFx(fxKey);
						}
					}
				}
			}
		}
	}
}
