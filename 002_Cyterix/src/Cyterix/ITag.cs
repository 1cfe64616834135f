/*
 * Interface whose DoFormating turns a text into a list of string-to-string dictionaries.
 */
using CyterixSTL;

namespace Cyterix
{
	// 样式标签化管线接口
	public interface ITag
	{
		List<Dictionary<string, string>> DoFormating (string text);
	}
}
