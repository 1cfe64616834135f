/*
 * Builds two screen bars that cover the area outside the scaled UI region, either above and below
 * it or to its left and right. The per-axis scale is compared with GuiService.ScreenProportion to
 * decide which axis the UI fills. Each bar is a GUITexture object that persists across scene
 * loads.
 */
using UnityEngine;
namespace Cyterix
{
    public class RetinaMaskService : InstanceService<RetinaMaskService>
    {
        public Texture _GameMaskTexture;
        public Color _GameMaskColor;
        protected override void OnInit()
        {
            Vector2 scale = Vector2.zero;
            scale.x = Screen.width / InstanceService<SingletonService>.Instance.UIResolution.x;
            scale.y = Screen.height / InstanceService<SingletonService>.Instance.UIResolution.y;
            Rect rect1 = new Rect();
            Rect rect2 = new Rect();
            // Example: with a 1280×960 screen, a 1280×720 UI and ScreenProportion (1,1), scale.x
            // is 1, so height = (960 − 720 × 1) / 2 = 120, giving one bar at the bottom and one at
            // the top.
            if (scale.x == GuiService.ScreenProportion.x)
            {
                float height = (Screen.height - GuiService.ScreenProportion.y
                * InstanceService<SingletonService>.Instance.UIResolution.y) / 2;
                rect1.x = -Screen.width * 0.5f;
                rect1.y = -Screen.height * 0.5f;
                rect1.width = Screen.width;
                rect1.height = height;
                rect2.x = -Screen.width * 0.5f;
                rect2.y = Screen.height * 0.5f;
                rect2.width = Screen.width;
                // The negative height makes the top bar extend downward from the top edge; the
                // right bar below uses a negative width the same way.
                rect2.height = -height;
            }
            else if (scale.y == GuiService.ScreenProportion.y)
            {
                float width = (Screen.width - InstanceService<SingletonService>.Instance.UIResolution.x
                    * GuiService.ScreenProportion.x) / 2;
                rect1.x = -Screen.width * 0.5f;
                rect1.y = -Screen.height * 0.5f;
                rect1.width = width;
                rect1.height = Screen.height;
                rect2.x = Screen.width * 0.5f;
                rect2.y = -Screen.height * 0.5f;
                rect2.width = -width;
                rect2.height = Screen.height;
            }
            // When neither axis matches, both rects stay zero-sized.
            CreateGameMask(0, rect1);
            CreateGameMask(1, rect2);
        }
        /// <summary>
        /// The zero scale lets pixelInset alone size the bar, and the 0.5 position is the viewport
        /// centre, so the rects above are measured from the centre of the screen.
        /// </summary>
        private void CreateGameMask(int num, Rect rect)
        {
            GameObject gameMask = new GameObject();
            gameMask.name = "GameMask_" + num;
            gameMask.transform.localScale = new Vector3(0, 0, 1);
            gameMask.transform.localPosition = new Vector3(0.5f, 0.5f, 0);
            GUITexture guiTexture = gameMask.AddComponent<GUITexture>();
            if (_GameMaskTexture != null)
            {
                guiTexture.texture = _GameMaskTexture;
            }
            else
            {
                Texture2D defaultTex = new Texture2D(1, 1);
                defaultTex.SetPixel(1, 1, Color.white);
                defaultTex.Apply();
                guiTexture.texture = defaultTex;
            }
            // The color tints the chosen texture.
            guiTexture.color = _GameMaskColor;
            guiTexture.pixelInset = rect;
            gameMask.layer = 9;
            DontDestroyOnLoad(gameMask);
        }
    }
}
