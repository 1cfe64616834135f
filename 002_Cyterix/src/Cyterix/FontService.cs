/*
 * Holds the current UI language and loads fonts from the Font resource group. The language is
 * chosen once at construction: outside the editor a non-empty "lang" URL parameter decides it,
 * otherwise the language configured in SingletonService. Any font that does not end up in the
 * cache falls back to the main font.
 */
using UnityEngine;
using CyterixSTL;
namespace Cyterix
{
    public class FontService : ResourceService<FontService>
    {
        public enum LanguageType
        {
            ch_t,//中文繁体
            ch_s,//中文简体
            en,//英文
            jp,//日文
            ko,//韩文
            th,//泰文
        }

        /// <summary>
        /// Static, so Language can be read without an instance. It stays ch_t, the first enum
        /// member, when neither source sets it.
        /// </summary>
        private static LanguageType mLanguage;
        protected override void OnConstructor()
        {
            //优先浏览器带入的语言类型
            if (!CyterixUtils.IsInWindowEditor && Singleton<UrlService>.Instance.GetSrcValue("lang") != "")
            {
                // If the parameter does not parse (ToEnum gives null), the language is left
                // unchanged and the config value is not consulted.
                object language = CyterixConvert.ToEnum(typeof(LanguageType), Singleton<UrlService>.Instance.GetSrcValue("lang"));
                if (language != null)
                {
                    mLanguage = (LanguageType)language;
                }
            }
            //否则检查配置文件
            else if (!InstanceService<SingletonService>.IsNull())
            {
                mLanguage = InstanceService<SingletonService>.Instance._Language;
            }
        }
        protected override ResourceGroupService.ResourceGroup GetResourceGroup()
        {
            return ResourceGroupService.ResourceGroup.Font;
        }
        public static LanguageType Language { get => mLanguage; set => mLanguage = value; }
        /// <summary>
        /// Only the two Chinese variants count here; jp and ko return false.
        /// </summary>
        public bool IsMainFontAsiaLanguage
        {
            get
            {
                if (Language == LanguageType.ch_t || Language == LanguageType.ch_s)
                {
                    return true;
                }
                return false;
            }
        }
        public string MainFontName
        {
            get => "mainfont";
        }
        public Font MainFont
        {
            get
            {
                base.Load(MainFontName);
                return mResources[MainFontName] as Font;
            }
        }
        /// <summary>
        /// Returns the main font when loading did not add the file to mResources.
        /// </summary>
        public Font Load(string file)
        {
            base.Load(file);
            if (mResources.ContainsKey(file))
            {
                return mResources[file] as Font;
            }
            return MainFont;
        }
    }
}
