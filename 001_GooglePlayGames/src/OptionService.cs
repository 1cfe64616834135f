/*
 * Stores and reads typed settings in Unity PlayerPrefs, keyed by the Option enum name, optionally
 * prefixed by an account as account_option. int and Integer use integer slots, and float and
 * string use their own. bool is stored as an integer and enums as their name, while any other type
 * reads back the default and is never written.
 */
using UnityEngine;
using Cyterix;
using System;

public class OptionService : Cyterix.Singleton<OptionService> {

    public enum Option 
    {
        account,
        music,
        sound,
        camera,
        create_player,
        pet_record,
		first_time_run,
		download_all_asset_bundle_stage,
	}

	public OptionService()
	{
	}

	/// <summary>
	/// Falls back to default(T), such as 0 for int or false for bool, when the key is absent.
	/// </summary>
	public T GetOption<T>(OptionService.Option opt)
	{
		return this.GetOption<T>(opt, default(T));
	}

	public T GetOption<T>(string option, T defaultValue)
	{
		T reslutValue = defaultValue;

		if (PlayerPrefs.HasKey(option))
		{
			// A stored value is returned only when the key exists and T is one of the handled
			// types.
			if (typeof(T) == typeof(int) || typeof(T) == typeof(Integer)) 
			{
				reslutValue = (T)(object)PlayerPrefs.GetInt(option);
			} 
			else if (typeof(T) == typeof(float)) 
			{
				reslutValue = (T)(object)PlayerPrefs.GetFloat(option);
			} 
			else if (typeof(T) == typeof(string)) 
			{
				reslutValue = (T)(object)PlayerPrefs.GetString(option);
			} 
			else if (typeof(T) == typeof(bool)) 
			{
				reslutValue = (T)(object)CyterixConvert.ToBool(PlayerPrefs.GetInt(option));
			} 
			else if (typeof(T).IsEnum) 
			{
				string enumString = PlayerPrefs.GetString(option);
				// A stored enum name that is not defined on T leaves the default in place.
				if (Enum.IsDefined(typeof(T), enumString)) 
				{
					reslutValue = (T)CyterixConvert.ToEnum(typeof(T),enumString);
				}
			}
		}

		return reslutValue;
	}

	public void SetOption<T>(string option, object value)
	{
		if (typeof(T) == typeof(int) || typeof(T) == typeof(Integer)) 
		{
			PlayerPrefs.SetInt(option,(int)value);
		} 
		else if (typeof(T) == typeof(float)) 
		{
			PlayerPrefs.SetFloat(option,(float)value);
		} 
		else if (typeof(T) == typeof(string)) 
		{
			PlayerPrefs.SetString(option,(string)value);
		} 
		else if (typeof(T) == typeof(bool)) 
		{
			PlayerPrefs.SetInt(option,CyterixConvert.ToInt((bool)value));
		} 
		else if (typeof(T).IsEnum) 
		{
			PlayerPrefs.SetString(option,value.ToString());
		}
	}

	public void SetOption<T>(string option, T value) { SetOption<T>(option, (object)value); }

	public void SetOption<T>(string userAccount, Option opt, T value) { SetOption<T>(userAccount, opt, (object)value); }

	public void SetOption<T>(Option opt, object value)
	{
		string option = opt.ToString();
		SetOption<T>(option, value);
	}

	public void SetOption<T>(string userAccount, Option opt, object value)
	{
		// Example: account u1 with Option.music gives the key u1_music.
		string option = userAccount + "_" + opt.ToString();
		SetOption<T>(option, value);
	}

	public T GetOption<T>(Option opt, T defaultValue)
	{
		string option = opt.ToString();
		return this.GetOption<T>(option, defaultValue);
	}

	public T GetOption<T>(string userAccount, Option opt, T defaultValue)
	{
		string option = userAccount + "_" + opt.ToString();
		return this.GetOption<T>(option, defaultValue);
	}

	public void DeleteOption(string option)
	{
		if (PlayerPrefs.HasKey(option))
		{
			PlayerPrefs.DeleteKey(option);
		}
	}

	public void DeleteOption(string userAccount, Option opt)
	{
		string option = userAccount + "_" + opt.ToString();
		this.DeleteOption(option);
	}

	/// <summary>
	/// Removes the account-prefixed key for each Option value; keys stored without an account
	/// prefix are left in place.
	/// </summary>
	public void DeleteAllOption(string userAccount)
	{
		foreach (OptionService.Option option in Enum.GetValues(typeof(OptionService.Option)))
		{
			this.DeleteOption(userAccount, option);
		}
	}
}
