/*
 * Attributes that mark properties as user settings and convert between property values and the
 * strings offered as choices. Each option reports its possible strings and reads or writes the
 * property through reflection. Unknown strings fall back to the first choice where a table is
 * used. The fullscreen, display and resolution options set delayFlag, which OptionBinding exposes
 * through IsDelay. OptionBinding ties a property, its attribute and a target object together, so
 * callers handle only strings.
 */
using System;
using GartaLin.Services;
using System.Reflection;
using UnityEngine;
using System.Collections.Generic;
using static GartaLin.Extensions;

namespace GartaLin.Classes
{
	/// <summary>
	/// Usable only on properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class BaseOption : Attribute
	{
		private string name;
		private string tag;
		protected bool delayFlag = false;

		public BaseOption(string tag, string name)
		{
			this.tag = tag;
			this.name = name;
		}

		public bool GetDelayFlag()
		{
			return delayFlag;
		}

		public string GetTag()
		{
			return tag;
		}

		public string GetName()
		{
			return name;
		}

		public virtual string[] GetPossibleValues()
		{
			// The base offers no choices, ignores writes, and reports the value via ToString,
			// which throws if the property value is null.
			return new string[] {};
		}

		public virtual void SetStringValue(PropertyInfo info, object obj, string value)
		{
			
		}

		public virtual string GetCurrentValue(PropertyInfo info, object obj)
		{
			return info.GetValue(obj, null).ToString();
		}

		public virtual void PostApply(PropertyInfo info, object obj)
		{
			
		}
	}
	
	public class BoolOption : BaseOption
	{
		/// <summary>
		/// Parallel to possibleValues: index 0 means true, index 1 false.
		/// </summary>
		private bool[] valuesMap = new bool[] { true, false };
		private string[] possibleValues = new string[] { "_OPTION_ON", "_OPTION_OFF" };
		
		public BoolOption(string tag, string name) : base(tag, name)
		{
		}

		public override string[] GetPossibleValues()
		{
			return possibleValues;
		}
		
		public override void SetStringValue(PropertyInfo info, object obj, string value)
		{
			base.SetStringValue(info, obj, value);
			
			// An unrecognised string falls back to index 0, turning the option on.
			int idx = Array.IndexOf(possibleValues, value);
			if(idx < 0)
				idx = 0;
			
			info.SetValue(obj, valuesMap[idx], null);
		}

		public override string GetCurrentValue(PropertyInfo info, object obj)
		{
			bool value = (bool)info.GetValue(obj, null);
			
			return value ? possibleValues[0] : possibleValues[1];
		}
	}

	public class FullscreenOption : BoolOption
	{
	    public FullscreenOption(string tag, string name) : base(tag, name)
	    {
	        this.delayFlag = true;
	    }
	}

	public class VolumeOption : BaseOption
	{
		/// <summary>
		/// Choices 0–10 are stored scaled by ten, so "7" writes 70.
		/// </summary>
		private int[] valuesMap = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
		private string[] possibleValues = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
		
		public VolumeOption(string tag, string name) : base(tag, name)
		{
		}
		
		public override string[] GetPossibleValues()
		{
			return possibleValues;
		}
		
		public override void SetStringValue(PropertyInfo info, object obj, string value)
		{
			base.SetStringValue(info, obj, value);
			
			int idx = Array.IndexOf(possibleValues, value);
			if(idx < 0)
				idx = 0;
			
			info.SetValue(obj, valuesMap[idx] * 10, null);
		}

		public override string GetCurrentValue(PropertyInfo info, object obj)
		{
			
			// Example: a stored 68 becomes 6.8, rounds to 7 and shows "7". Values outside the
			// table show "0".
			int value = Mathf.RoundToInt((float)info.GetValue(obj, null)/10f);
			
			int idx = Array.IndexOf(valuesMap, value);
			if(idx < 0)
				idx = 0;
			
			return possibleValues[idx];
		}
	}

	public class DisplayOption : BaseOption
	{
		public DisplayOption(string tag, string name) : base(tag, name)
		{
			this.delayFlag = true;
		}

		public override string[] GetPossibleValues()
		{
			List<string> result = new List<string>();
			// One entry per connected display, given as its index string.
			for(int i=0;i<Display.displays.Length;i++)
			{
				result.Add(i.ToString());
			}
			return result.ToArray();
		}
		
		public override void SetStringValue(PropertyInfo info, object obj, string value)
		{
			base.SetStringValue(info, obj, value);
			
			// int.Parse throws on text that is not a number.
			info.SetValue(obj, int.Parse(value), null);
		}
		
		public override string GetCurrentValue(PropertyInfo info, object obj)
		{
			return ((int)info.GetValue(obj, null)).ToString();
		}

		public override void PostApply(PropertyInfo info, object obj)
		{
			// Writes the current value back so the property setter runs again after the change.
			info.SetValue(obj, int.Parse(GetCurrentValue(info, obj)), null);
		}
	}

	public class ResolutionOption : BaseOption
	{
		public ResolutionOption(string tag, string name) : base(tag, name)
		{
			this.delayFlag = true;
		}

		public override string[] GetPossibleValues()
		{
			List<string> result = new List<string>();
			foreach(Resolution resolution in Screen.resolutions)
			{
				// Choices take the form width + "x" + height; the chosen string is stored
				// unparsed.
				result.Add(resolution.width + "x" + resolution.height);
			}
			return result.ToArray();
		}

		public override void SetStringValue(PropertyInfo info, object obj, string value)
		{
			base.SetStringValue(info, obj, value);

			info.SetValue(obj, value, null);
		}
	}

	public class QualityOption : BaseOption
	{
		/// <summary>
		/// Five levels, 0 to 4; an unknown string selects 0, the lowest.
		/// </summary>
		private int[] valuesMap = new int[] { 0, 1, 2, 3, 4 };
		private string[] possibleValues = new string[] { "_OPTION_Q_LOWEST", "_OPTION_Q_LOW", "_OPTION_Q_NORMAL", "_OPTION_Q_HIGH", "_OPTION_Q_ULTRA" };
		
		public QualityOption(string tag, string name) : base(tag, name)
		{
		}

		public override string[] GetPossibleValues()
		{
			return possibleValues;
		}
		
		public override void SetStringValue(PropertyInfo info, object obj, string value)
		{
			base.SetStringValue(info, obj, value);
			
			int idx = Array.IndexOf(possibleValues, value);
			if(idx < 0)
				idx = 0;
			
			info.SetValue(obj, valuesMap[idx], null);
		}
		
		public override string GetCurrentValue(PropertyInfo info, object obj)
		{
			int value = (int)info.GetValue(obj, null);
			
			int idx = Array.IndexOf(valuesMap, value);
			if(idx < 0)
				idx = 0;
			
			return possibleValues[idx];
		}
	}

	public class OptionBinding
	{
		public PropertyInfo info;
		public BaseOption attribute;
		public object target;

		public object latestValue;

		public OptionBinding(PropertyInfo info, BaseOption attribute, object target)
		{
			this.info = info;
			this.attribute = attribute;
			this.target = target;
		}

		public string GetCurrentValue()
		{
			return this.attribute.GetCurrentValue(this.info, this.target);
		}

		public void SetValue(string value)
		{
			attribute.SetStringValue(info, target, value);
		}

		public bool IsDelay()
		{
			return attribute.GetDelayFlag();
		}

		public virtual void PostApply()
		{
			this.attribute.PostApply(this.info, this.target);
		}
	}
}
