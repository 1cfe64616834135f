/*
 * Table of attitude rows keyed by id, each with a text id, a lazy value and the experience needed;
 * every row has the sub key -1.
 */
using UnityEngine;
using Cyterix;
 
public class attitude : Cyterix.TableService.Table
{
	public attitude()
	{
	}

	public override Cyterix.TableService.TableRow CreateTableRow()
	{
		return new row();
	}

	public class row : Cyterix.TableService.TableRow
	{
        public int id = -1;

		public int text;
        public int lazy;
        public int need_exp;
        

		public row()
		{
		}

		public override object GetKey()
		{
			return this.id;
		}

        public override object GetSubKey()
        {
            return -1;
        }

        /// <summary>
        /// Looks the display text up in TextService on every access, with nothing cached.
        /// </summary>
        public string Text
        {
            get
            {
                return Singleton<TextService>.Instance.GetText(text);
            }
        }

        public string TextureName
        {
            get
            {
                return NameConvention.GetAttitudeTextureFrameName(id);
            }
        }

	}
}
