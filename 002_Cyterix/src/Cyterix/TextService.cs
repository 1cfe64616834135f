/*
 * Supplies localized strings by id from the text_language table and filters user text through
 * named block lists. OnLoadBadWordsConfig registers each BlockList and loads its XML file through
 * a ResourceGroupService coroutine, so a list stays empty until OnLoadConfig runs on it.
 * FilterText and IsMatchRegex apply either one named list or every list.
 */
using System.Security;
using System.Text.RegularExpressions;
using CyterixSTL;

namespace Cyterix
{
//文字组织管理器;
public class TextService : Singleton<TextService>
{
  class BlockList
  {
    /// <summary>
    /// Sorted longest first by BadWordComparer, so a longer word that contains a shorter one is
    /// masked whole before the shorter one can split it.
    /// </summary>
    private List<string> mBadWords = new List<string>();
    private string mReplaceChar = string.Empty;
    private string mRegExp = string.Empty;

    //加载配置回调函数;
    public void OnLoadConfig(string config_text)
    {
      Mono.Xml.SecurityParser parser = new Mono.Xml.SecurityParser();
      parser.LoadXml(config_text);
      SecurityElement e = parser.ToXml();
      if (e.Tag == "BlockListFilter")
      {
        foreach (SecurityElement child in e.Children)
        {
          if (child.Tag == "#comment") continue;
          if (child.Tag == "FilterChar")
          {
            mReplaceChar = child.Text;
          }
          else if (child.Tag == "RegExp")
          {
            mRegExp = child.Text;
          }
          else if (child.Tag == "BadWords")
          {
            foreach (SecurityElement element in child.Children)
            {
             if (element.Tag == "#comment" || element.Text.Length == 0) continue;
             mBadWords.Add(element.Text);
            }
            mBadWords.Sort(new BadWordComparer());
          }
        }
      }
    }

    public string FilterText(string value)
    {
       string str = value;
       foreach (string bad_word in mBadWords)
       {
          // Each match, ignoring case, becomes the first FilterChar character repeated to the
          // word's length, so a four-letter match becomes four of that character. Escaping makes
          // the word match literally.
          str = Regex.Replace(str, Regex.Escape(bad_word), new string(mReplaceChar[0], bad_word.Length), RegexOptions.IgnoreCase);
       }
       return str;
    }

    public bool IsMatchRegex(string value)
    {
       // An empty or missing pattern accepts everything.
       if (string.IsNullOrEmpty(mRegExp)) return true;
       return Regex.IsMatch(value, mRegExp);
    }
  }

  class BadWordComparer : System.Collections.Generic.IComparer<string>
  {
    public int Compare(string x, string y)
    {
      return y.Length.CompareTo(x.Length);
    }
  }
  
  //保存文本表;
  private text_language mTextTable;
  private Dictionary<string, BlockList>  mBlockLists = new Dictionary<string, BlockList>();
  
  //获取文本;
  public string GetText(int id)
  {
    // The table is fetched lazily on first use, and only once TableService exists. Until then, and
    // for unknown ids, the result is an empty string.
    if (mTextTable == null && !InstanceService<TableService>.IsNull())
    {
       mTextTable = (text_language)InstanceService<TableService>.Instance.GetTable(text_language.TableName);
    }
    if (mTextTable == null) return "";
    text_language.row row = (text_language.row)mTextTable.Find(id);
    if (row != null)
    {
       return row.text;
    }
    return "";
  }

  public void OnLoadBadWordsConfig(SecurityElement configNode)
  {
    if (configNode.Tag == "BlockLists")
    {
      foreach (SecurityElement xml in configNode.Children)
      {
          if (xml.Tag != "BlockList") continue;

          string block_list_name = xml.Attribute("name");
          mBlockLists.Add(block_list_name, new BlockList());

          string use_lang = xml.Attribute("UseLang");
          string file_path = xml.Text;
          // With UseLang true, everything from the first dot on is dropped and the current
          // FontService language is appended, so "words.xml" becomes "words_" plus the language.
          if (use_lang != null && CyterixConvert.ToBool(use_lang) == true)
          {
             string[] strs = file_path.Split('.');
             file_path = strs[0] + "_" + FontService.Language;
          }
          InstanceService<ResourceGroupService>.Instance.StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadConfigFromResources(file_path, mBlockLists[block_list_name].OnLoadConfig));
      }
    }
  }

  /// <summary>
  /// An empty name runs the text through every list in turn, and an unknown name returns it
  /// unchanged.
  /// </summary>
  public string FilterText(string value, string blockListName = "")
  {
    string newValue = value;
    if (string.IsNullOrEmpty(blockListName))
    {
      foreach (BlockList blockList in mBlockLists.Values)
      {
        newValue = blockList.FilterText(newValue);
      }
    }
    else if (mBlockLists.ContainsKey(blockListName))
    {
      newValue = mBlockLists[blockListName].FilterText(newValue);
    }

    return newValue;
  }

  /// <summary>强制为纯数字</summary>
  public bool IsNumberString(string value) //判断是否为纯数字;
  {
    int tmp = 0;
    // Whatever int.TryParse accepts counts, so a leading sign or surrounding whitespace passes,
    // while numbers beyond the int range fail.
    return int.TryParse(value, out tmp);
  }

  /// <summary>
  /// With no name the value must match every list's pattern, and an unknown name accepts it.
  /// </summary>
  public bool IsMatchRegex(string value, string blockListName = "")
  {
    if (string.IsNullOrEmpty(blockListName) == true)
    {
      bool b = true;
      foreach (BlockList blockList in mBlockLists.Values)
      {
         if (!blockList.IsMatchRegex(value))
         {
            b = false;
         }
      }
      return b;
    }
    if (mBlockLists.ContainsKey(blockListName))
    {
      return mBlockLists[blockListName].IsMatchRegex(value);
    }
    return true;
  }
} //class TextService

} //namespace Cyterix
