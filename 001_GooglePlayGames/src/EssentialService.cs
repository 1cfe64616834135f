/*
 * Registers the ten shared services for text, graphics, GUI, effects, input and audio under the
 * PROJECT_PUBLIC service type, passing each to Register in the order listed.
 */
using UnityEngine;
using Cyterix;

///游戏核心服务
[AddComponentMenu("Essential/EssentialService")]
public class EssentialService : CyterixService {

    protected override void OnConstructor()
    {
        base.SetServiceType(ServiceType.PROJECT_PUBLIC);
    }

    protected override void OnPreInit()
    {
        base.Register(typeof(TextureService));
        base.Register(typeof(RemoteFileService));
        base.Register(typeof(FontService));
        base.Register(typeof(GuiService));
        base.Register(typeof(GuiSpriteService));
        base.Register(typeof(FxService));
        base.Register(typeof(FxStackService));
        base.Register(typeof(InputService));
        base.Register(typeof(AudioService));
        base.Register(typeof(GameAudioService));
    }
}
