/*
 * Shows and hides an effect made of MeshRenderers, which it gathers at construction from the
 * direct children, or from the object itself when it has no children, and then hides.
 * MeshPrefabEnable is the switch: it sets the playing flag, the fade mode and the animation state.
 * With fading on, it leaves hiding to OnUpdate, which moves alpha by a fixed step each update and
 * disables the renderers once a fade-out reaches zero. While playing, a positive _MeshLifeTime
 * counts down by dt and destroys the object at zero.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

namespace Cyterix {
public class FxModelComponent : AdvanceComponent {

	public bool _IsUseFade;		// 是否使用光效淡入淡出
	public float _FadeInSpeed;	// 光效淡入速度
	public float _FadeOutSpeed;	// 光效淡出速度
    /// <summary>
    /// Picks the colour property from the shader choice: ParticlesAdditive uses _TintColor, and the
    /// two other values use _MainColor.
    /// </summary>
    private string mColorName
    {
        get
        {
            if (_UseShader == ShaderName.ParticlesAdditive)             return "_TintColor";
            else                                                        return "_MainColor";
        }
    }
    private FadeMode mFadeMode = FadeMode.none;
    public ShaderName _UseShader;
    
	private enum FadeMode {
		none,
		fadein,
		fadeout
	}

	public enum ShaderName {
        [CyterixConvert.Description(("Particles/Additive"))]
		ParticlesAdditive,
        [CyterixConvert.Description(("Cyterix/LightingOn/Transparent"))]
		CyterixLightingOnTransparent,
        [CyterixConvert.Description(("Cyterix/LightingOff/Transparent"))]
		CyterixLightingOffTransparent,
	}

	// 不透明度
	float mAlpha;

	// 毀滅時間
	public float _MeshLifeTime;
	/// <summary>
	/// Countdown copy of _MeshLifeTime. Reset reloads it, and it is reduced only while playing.
	/// </summary>
	private float mMeshLifeTime;

    // 是否自動刪除實體
	public bool _AutoDestroy;

    // 模型集
	private List<MeshRenderer> mMeshPrefabs;

	// 模型動畫
	private Animation mAnimation;

	private bool mIsPlaying;

	protected override void OnConstructor () {
		mMeshPrefabs = new List<MeshRenderer>();

		// Only direct children are collected; a child without a MeshRenderer is skipped.
		if (transform.childCount > 0) {
			for (int i = 0; i < transform.childCount; i++) {
				MeshRenderer obj = transform.GetChild(i).GetComponent<MeshRenderer>();
				if (obj != null) mMeshPrefabs.Add(obj);
			}
		}
		else {
			MeshRenderer obj = GetComponent<MeshRenderer>();
			if (obj != null) mMeshPrefabs.Add(obj);
		}

		mAnimation = GetComponent<Animation>();

		// 關閉 預設 MeshRenderer
		MeshPrefabEnable (false);
		// With fading on, MeshPrefabEnable(false) has left the renderers enabled in fadeout mode.
		// Reset sets alpha to 0, so the first update disables them and stops the animation.
		Reset ();
	}

	public void Reset() {
		// set material alpha
		mAlpha = 0;
		if (_IsUseFade)			SetAlpha();

		// A positive lifetime turns on auto-destroy even if the field was false. For example, 2
		// with dt 0.5 destroys the object on the fourth playing update.
		if  (_MeshLifeTime > 0) {
			mMeshLifeTime = _MeshLifeTime;
			_AutoDestroy = true;
		}
	}

	protected override void OnInit () {
	}

	protected override void OnUpdate (float dt) {
		// 假如是自動刪除狀態，開始倒數
		if (_AutoDestroy && mIsPlaying) {
			if ((mMeshLifeTime -= dt) <= 0) Destroy(gameObject);
		}

		if (_IsUseFade) {
			// 淡入效果
			if (mIsPlaying && mFadeMode == FadeMode.fadein) {
				if ( mAlpha < 1f ) {
					// The step is added once per update, not scaled by dt, and can pass 1: 0.9
					// plus 0.3 gives 1.2.
					mAlpha += _FadeInSpeed;
					SetAlpha();
				}
			}
			// 淡出效果 
			else if (!mIsPlaying && mFadeMode == FadeMode.fadeout) {
				if (mAlpha > 0) {
					mAlpha -= _FadeOutSpeed;
					SetAlpha();
				}
				else {
					mFadeMode = FadeMode.none;

					if (mAnimation != null) mAnimation.Stop();
					SetRenderer(false);
				}
			}
		}
	}

	public void MeshPrefabEnable(bool isVisible) {
		mIsPlaying = isVisible;

		SetFadeMode(isVisible);
		SetAnimation(isVisible);

		// isUseFade -> 關閉動作交給 Update 裡的時間軸
		if (isVisible || !_IsUseFade) {
			// When hiding with fade, the renderers stay on so OnUpdate can fade them out first.
			SetRenderer(isVisible);
		}
	}

	/**
	 * 設置淡入淡出機制
	 */
	private void SetFadeMode(bool isPlay) {
		if (_IsUseFade) {
			if (isPlay) {
				mFadeMode = FadeMode.fadein;
			}
			else
				mFadeMode = FadeMode.fadeout;
		}
	}

	/**
	 * 是否有動態演出情況
	 */
	private void SetAnimation(bool isPlay) {
		if (mAnimation != null) {
			if (isPlay) {
				mAnimation.Play();
			}
			else {
				// 如果沒有淡出機制則無Update偵測，直接做隱藏
				if(!_IsUseFade) mAnimation.Stop();
			}
		}
	}

	/**
	 * 顯示/隱藏單位實體
	 */
	private void SetRenderer(bool isVisible) {	
		if (mMeshPrefabs != null) {
			for(int i = 0; i < mMeshPrefabs.Count; i ++)
				mMeshPrefabs[i].enabled = isVisible;
		}
	}

	/**
	 * 調整光效透明度
	 */
	private void SetAlpha() {
		Color c;

		if (mMeshPrefabs != null) {
			for(int i = 0; i < mMeshPrefabs.Count; i ++) {
				c = mMeshPrefabs[i].material.GetColor(mColorName);
				c.a = mAlpha;
				mMeshPrefabs[i].material.SetColor(mColorName, c);
			}
		}
	}
	
}
}
