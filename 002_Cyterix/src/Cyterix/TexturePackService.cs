/*
 * Caches texture atlases by name in one shared list, loading an atlas on its first request and
 * returning the same instance afterwards.
 */
using CyterixSTL;

namespace Cyterix
{

/// <summary>图集管理器,单实例+singleton</summary>
public class TexturePackService : Singleton<TexturePackService>
{
  //保存打开图集;
  private List<TexturePacker> mTexturePacker = new List<TexturePacker>();

  //根据图集名称获取图集;
  public TexturePacker GetTexturePacker(string packName)
  {
     TexturePacker texturePacker = null;
     for (int i = 0; i < mTexturePacker.Count; ++i)
     {
        // Linear search compares each packer's GetTextureName with the requested name.
        if (mTexturePacker[i].GetTextureName() == packName)
        {
          texturePacker = mTexturePacker[i];
          break;
        }
     }
     // On a miss, the new packer is loaded and stored so later requests reuse it.
     if (texturePacker == null)
     {
        texturePacker = new TexturePacker();
        texturePacker.Load(packName);
        mTexturePacker.Add(texturePacker);
     }
     return texturePacker;
  }

} //class TexturePackService

} //namespace Cyterix
