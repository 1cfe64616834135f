using UnityEngine;
using System;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Shop store definitions: reset cost, open level, random selection and up to three daily refresh
/// times.
/// </summary>
public class shop_store : Table
{
    public shop_store()
    {
    }

    //===============================
    // Public Method
    //===============================
    public override TableRow CreateTableRow()
    {
        return new row();
    }

    /// <summary>
    /// Values start at 1.
    /// </summary>
    public enum ShopStoreType
    {
        Normal = 1,
        Arena,
        Tower,
        LimitA,
        LimitB,
        Coin,
        Ap,
        // The world map's shops: the item shop, and the two limited-time stores.
        black_magic_item_store = Normal,
        SecondHandStore = LimitA,
        BlackMarket = LimitB,
    }

    //===============================
    // Other
    //===============================
    public class row : TableRow
    {
        public int id;
        public int text;
        public int r_currency_type; //reset
        public int r_currency_value;
        public int limit_level; //store open level
        public int probability; //random shop item
        public string refresh_time0; //daily refresh time
        public string refresh_time1; //daily refresh time
        public string refresh_time2; //daily refresh time
        public int close_time;//when have active reward all drop.
        public int ignore_valid;

        public row()
            : base()
        {
        }

        public override object GetKey()
        {
            return id;
        }

        long[] _refresh_time_tick;
        string[] _refresh_time_data;
        /// <summary>
        /// Gives the next daily refresh time. day is 0 if it is still to come today, or 1 for the
        /// first slot tomorrow.
        /// </summary>
        public void getNextRefreshTime(out int day, out string update_time)
        {
            // Offsets are built once and measured from midnight, so the date used to build them
            // does not change them.
            if (_refresh_time_tick == null)
            {
                int length = 0;
                if (!String.IsNullOrEmpty(refresh_time0))
                        ++length;
                if (!String.IsNullOrEmpty(refresh_time1))
                        ++length;
                if (!String.IsNullOrEmpty(refresh_time2))
                        ++length;
                
                _refresh_time_tick = new long[length];
                _refresh_time_data = new string[length];
                length = 0;

                var logic_time = InstanceService<SmartFoxService>.Instance.NowDate;

                var logic_midnight = new System.DateTime(logic_time.Year, logic_time.Month, logic_time.Day);
                System.DateTime time_data;

                if (!String.IsNullOrEmpty(refresh_time0))
                {
                    int[] hour_min = getHourMinute(refresh_time0);
                    time_data = new System.DateTime(logic_time.Year, logic_time.Month, logic_time.Day, hour_min[0], hour_min[1], 0);
                    _refresh_time_tick[length] = time_data.Ticks - logic_midnight.Ticks;
                    _refresh_time_data[length] = refresh_time0;
                    ++length;
                }

                if (!String.IsNullOrEmpty(refresh_time1))
                {
                    int[] hour_min = getHourMinute(refresh_time1);
                    time_data = new System.DateTime(logic_time.Year, logic_time.Month, logic_time.Day, hour_min[0], hour_min[1], 0);
                    _refresh_time_tick[length] = time_data.Ticks - logic_midnight.Ticks;
                    _refresh_time_data[length] = refresh_time1;
                    ++length;
                }

                if (!String.IsNullOrEmpty(refresh_time2))
                {
                    int[] hour_min = getHourMinute(refresh_time2);
                    time_data = new System.DateTime(logic_time.Year, logic_time.Month, logic_time.Day, hour_min[0], hour_min[1], 0);
                    _refresh_time_tick[length] = time_data.Ticks - logic_midnight.Ticks;
                    _refresh_time_data[length] = refresh_time2;
                    ++length;
                }

                // Sorts the offsets in ascending order and swaps the text array with them, so each
                // index matches its offset.
                if(_refresh_time_tick != null && _refresh_time_tick.Length > 1)
                { 
                    for(int i = 0; i < _refresh_time_tick.Length; ++i)
                    {
                        for(int j = i + 1; j < _refresh_time_tick.Length; ++j)
                        {
                            if (_refresh_time_tick[i] > _refresh_time_tick[j])
                            {
                                long value = _refresh_time_tick[i];
                                _refresh_time_tick[i] = _refresh_time_tick[j];
                                _refresh_time_tick[j] = value;

                                string str_value = _refresh_time_data[i];
                                _refresh_time_data[i] = _refresh_time_data[j];
                                _refresh_time_data[j] = str_value;

                            }

                        }
                    }
                } 
            }


            // 36000000000 ticks make one hour, so the server time zone offset is applied as whole
            // hours.
            var now_time = new System.DateTime(InstanceService<SmartFoxService>.Instance.NowTick + (36000000000L * CyterixUtils.ServerTimeZoneOffset));
            // Removes the time of day. For example, 14:30 today gives today at 00:00.
            long now_time_midnight = now_time.Ticks - (now_time.Hour * 36000000000L + now_time.Minute * 600000000L + now_time.Second * 10000000L + now_time.Millisecond * 10000L);


            for (int i = 0; i < _refresh_time_tick.Length; ++i)
            {
                // The first refresh time still ahead today is the one returned.
                if (now_time.Ticks < now_time_midnight + _refresh_time_tick[i])
                {
                    day = 0;
                    update_time = _refresh_time_data[i];
                    return;
                }
            }


            // Every refresh time today has passed, so the earliest one tomorrow is next.
            day = 1;
            update_time = _refresh_time_data.Length > 0 ? _refresh_time_data[0] : String.Empty;
        }

        /// <summary>
        /// Expects an "HH:mm" string. For example, "09:30" gives 9 and 30.
        /// </summary>
        private int[] getHourMinute(String refresh_time)
        {
            var times = refresh_time.Split(':');
            var hour_min = new int[times.Length];
            hour_min[0] = CyterixConvert.ToInt(times[0]);
            hour_min[1] = CyterixConvert.ToInt(times[1]);
            return hour_min;
        }


        /// <summary>
        /// Any random selection probability makes the store a limited store.
        /// </summary>
        public bool IsLimitStore()
        {
            return this.probability > 0;
        }
    }
}
