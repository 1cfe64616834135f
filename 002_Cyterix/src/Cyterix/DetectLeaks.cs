/*
 * Gathers counts and name lists of loaded Unity objects to help spot memory leaks, and writes the
 * results through CyterixDebug as System messages at Normal level. Each static property runs a
 * fresh Unity search when it is read, so nothing is cached and every call reflects the objects
 * loaded at that moment. Most searches use FindObjectsOfType. Audio clips and asset bundles use
 * Resources.FindObjectsOfTypeAll, which also counts inactive objects and assets not placed in a
 * scene.
 */
using System;
using CyterixSTL;
using System.Collections;
using UnityEngine;


namespace Cyterix
{
    /// <summary>
    /// 检测Unity内存泄露
    /// </summary>
    public class DetectLeaks
    {
        //获取场景中所有loaded Object
        public static UnityEngine.Object[] AllObjects
        {
            get
            {
                // Searching for the base type returns every active loaded object, whatever its
                // subclass.
                UnityEngine.Object[] all = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object));

                CyterixSTL.ArrayList list = new CyterixSTL.ArrayList();
                foreach (UnityEngine.Object obj in all) {
                    // The exact-type test keeps all subclasses and drops only instances whose
                    // runtime type is UnityEngine.Object itself.
                    if (obj.GetType() != typeof(UnityEngine.Object))
                        list.Add(obj);
                }

                // The array is sized to the filtered count, so CopyTo fills it with no empty
                // slots.
                UnityEngine.Object[] array = new UnityEngine.Object[list.Count];

                list.CopyTo(array);
                return array;
            }
        }

        //获取场景中所有的textures
        public static Texture[] AllTextures
        {
            get
            {
                return UnityEngine.Object.FindObjectsOfType(typeof(Texture)) as Texture[];
            }
        }

        //获取场景中所有的AudioClip
        public static AudioClip[] AllAudios
        {
            get
            {
                return Resources.FindObjectsOfTypeAll(typeof(AudioClip)) as AudioClip[];
            }
        }

        //获取场景中所有的Meshs
        public static Mesh[] AllMeshs
        {
            get
            {
                return UnityEngine.Object.FindObjectsOfType(typeof(Mesh)) as Mesh[];
            }
        }

        //获取场景中所有的Materials
        public static Material[] AllMaterials
        {
            get
            {
                return UnityEngine.Object.FindObjectsOfType(typeof(Material)) as Material[];
            }
        }

        //获取场景中所有的GameObjects
        public static GameObject[] AllGameObjects
        {
            get
            {
                return UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
            }
        }

        //获取场景中所有的Components
        public static Component[] AllComponents
        {
            get
            {
                return UnityEngine.Object.FindObjectsOfType(typeof(Component)) as Component[];
            }
        }

        //获取场景中所有的AssetBundle
        public static AssetBundle[] AllAssetBundles
        {
            get
            {
                return Resources.FindObjectsOfTypeAll(typeof(AssetBundle)) as AssetBundle[];
            }
        }

        public static void Log()
        {
            // Reading seven properties here and one more below runs eight separate searches, so
            // one call costs as much as all of them together.
            string info = "All "+ AllObjects.Length +
                "\nTextures "+AllTextures.Length +"\nAudioClips "+AllAudios.Length +"\nMeshes "+ AllMeshs.Length+
                "\nMaterials "+ AllMaterials.Length +"\nGameObjects "+ AllGameObjects.Length+
                "\nComponents "+ AllComponents.Length+ "\n";

            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // In the Unity editor the logged bundle count is one less than the number found,
                // so 3 bundles log as 2.
                info += "AssetBundles " + (AllAssetBundles.Length - 1);
            }
            else
            {
                info += "AssetBundles " + AllAssetBundles.Length;
            }

            CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Normal, info);
        }
        public static void PrintAllActiveLoadedObjectNames()
        {
            string names = "---AllActiveLoadedObjects---\n";

            foreach (UnityEngine.Object obj in AllObjects)
            {
                // Each object adds one line made of its name, a colon, then its runtime type.
                names = names +obj.name +" : "+obj.GetType()+"\n";
            }

            CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Normal, names);
        }

        //获取场景中所有的GameObjects
        public static GameObject[] AllSceneGameObjects
        {
            // Runs the same search as AllGameObjects.
            get
            {
                return UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
            }
        }

        /// <summary>
        /// 打印所有的场景物体
        /// </summary>
        public static void PrintAllSceneGameObjectNames()
        {
            string names = "---AllSceneGameObjects---\n";

            foreach (GameObject obj in AllSceneGameObjects)
            {
                names = names + obj.name + "\n";
            }

            CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Normal, names);
        }
    }
}
