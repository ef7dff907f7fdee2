/*
 * Runs two separate achievement systems. AchievementCounterService reads the "achievements" config
 * table into per-event lists and seeds their progress from the current profile. On each
 * AchievementCounterEvent it raises the profile counter and every matching achievement, and it
 * publishes AchievementUnlockedEvent when a threshold is crossed. AchievementService loads
 * data/achievements.xml into schemes (typed, ordered event fields), rules compiled against a
 * scheme, timers attached to rules, and resets. ProcessEvent then checks positional event data
 * against the rules of the named scheme, updates counters and timers, and publishes
 * AchievementUpdateEvent; Update ages the timers about once per second.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Xml;
using GartaLin.Utils;
using UniRx;
using uFrame.Kernel;

namespace GartaLin.Services
{
    /// <summary>
    /// Published when an achievement's count crosses its maximum, and by the test command with the
    /// name "test".
    /// </summary>
    public class AchievementUnlockedEvent
    {
        public string name;
    }

    /// <summary>
    /// ev is matched against the "event" key of config sections; count is how much to add and
    /// defaults to 1.
    /// </summary>
    public class AchievementCounterEvent
    {
        public string ev;
        public int count = 1;
    }

    public class AchievementCounterService : uFrame.Kernel.SystemService
    {
        /// <summary>
        /// Publishes the unlocked event directly, without touching any counter or the profile.
        /// </summary>
        [WBCommand("achievetest", "Test achievement", false)]
        public static void Achievetest(object[] args)
        {
            uFrameKernel.Instance.Publish(new AchievementUnlockedEvent() {name = "test"});
        }

        /// <summary>
        /// Keyed by event name; several achievements can share one event, so each key holds a list.
        /// </summary>
        public Dictionary<string, List<sAchievement>> achievements = new Dictionary<string, List<sAchievement>>();
        private GartaLin.Classes.UserProfile currentProfile;

        public class sAchievement
        {
            public string name;
            public string ev;

            public int maxCount;
            public int currentCount;


            /// <summary>
            /// Returns true only on the call that moves the count from below maxCount to at or
            /// above it. For example, with max 5 and current 3, Increase(2) gives 5 and returns
            /// true, and any later call returns false. The count keeps growing past the maximum,
            /// and with maxCount 0 it never returns true.
            /// </summary>
            public bool Increase(int count = 1)
            {
                bool reachedMax = false;
                if (currentCount < maxCount && currentCount + count >= maxCount)
                {
                    reachedMax = true;
                }
                currentCount += count;
                return reachedMax;
            }
        }

        public override void Setup()
        {
            base.Setup();
            // The profile must be loaded before the loop because each achievement's currentCount
            // is seeded from it.
            currentProfile = GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(true);
            var table = ConfigDatabase.instance.GetTable("achievements");
            foreach (string section in table.GetSectionNames())
            {
                // An achievement whose stored counter is already at or above its count never
                // reports a crossing again. A section without "event" is filed under the
                // empty-string key.
                sAchievement achievement = new sAchievement() 
                {
                    name = section,
                    ev = table.GetString(section, "event", string.Empty),
                    maxCount = table.GetInt(section, "count", 0),
                    currentCount = currentProfile.GetCounter(table.GetString(section, "event", string.Empty))
                };
                    
                if (!achievements.ContainsKey(achievement.ev))
                {
                    achievements.Add(achievement.ev, new List<sAchievement>());
                }
                achievements[achievement.ev].Add(achievement);
            }

            // Events with no configured achievement are ignored entirely, including the profile
            // counter. The profile counter rises once per event, while every achievement in the
            // list rises separately.
            OnEvent<AchievementCounterEvent>().Subscribe(x =>
                {
                    if (achievements.ContainsKey(x.ev))
                    {
                        currentProfile.IncreaseCounter(x.ev, x.count);
                        for (int i = 0; i < achievements[x.ev].Count; i++)
                        {
                            if (achievements[x.ev][i].Increase(x.count))
                            {
                                // The unlock is recorded in the profile before the event is
                                // published.
                                currentProfile.UnlockAchievement(achievements[x.ev][i].name);
                                Publish(new AchievementUnlockedEvent() {name = achievements[x.ev][i].name});
                            }
                        }
                    }
                }
            );
        }
    }

	/// <summary>
	/// Carries no data; AchievementService publishes it after any counter change.
	/// </summary>
	public class AchievementUpdateEvent
	{

	}


	/// <summary>
	/// A conjunction of conditions, each on one position of an event's data array; a per-condition
	/// invert flag negates that condition.
	/// </summary>
	public class Rule
	{
		public string name;

		int[] m_Indexes;
		object[] m_Values;
		object[] m_ValuesArray;
		bool[] m_InvertFlags;
		string[] m_ComparsionTypes;

		public Rule(int[] indexes, object[] values, bool[] invertFlags, string[] comparsionTypes, string name)
		{
			m_Indexes = indexes;
			m_Values = values;
			m_InvertFlags = invertFlags;
			m_ComparsionTypes = comparsionTypes;

			// For string values this holds a comma-split copy with empty entries dropped, so
			// "a,,b" becomes ["a","b"]; for other values it stays null. Only the "onlyanyofthis"
			// and "onlyarray" comparisons read it.
			m_ValuesArray = new object[m_Values.Length];
			for (int i = 0; i < m_Values.Length; i++)
			{
				if (m_Values[i] is string)
				{
					m_ValuesArray[i] = ((string)m_Values[i]).Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
				}
			}

			this.name = name;
		}

		/// <summary>
		/// Returns false at the first failing condition and true when all pass, including when the
		/// rule has no conditions.
		/// </summary>
		public bool CheckEvent(object[] data)
		{
			for (int i = 0; i < m_Indexes.Length; i++)
			{
				bool equal = true;
				object value = data[m_Indexes[i]];
				if (value is string[])
				{
					// Every element of the data must appear in the configured list, so an empty
					// array passes. With config "a,b", ["a"] passes and ["a","c"] fails.
					if (m_ComparsionTypes[i] == "onlyanyofthis")
					{
						for (int ii = 0; ii < ((string[])value).Length; ii++)
						{
							if (Array.IndexOf((string[])m_ValuesArray[i], ((string[])value)[ii]) < 0)
							{
								equal = false;
								break;
							}
						}
					}
					else if (m_ComparsionTypes[i] == "onlyarray")
					{
						// Lengths must be equal and every configured item must be present, in any
						// order. With config "a,b", ["b","a"] passes and ["a","b","c"] fails.
						string[] expected = (string[])m_ValuesArray[i];
						if (expected != null && expected.Length == ((string[])value).Length)
						{
							for (int ii = 0; ii < expected.Length; ii++)
							{
								if (Array.IndexOf((string[])value, expected[ii]) < 0)
								{
									equal = false;
									break;
								}
							}
						}
						else
						{
							equal = false;
						}
					}
					else
					{
						// The whole configured string, unsplit, must be an element of the data.
						// "only" additionally requires the data to have exactly one element. Array
						// comparisons are case-sensitive.
						if (Array.IndexOf((string[])value, (string)m_Values[i]) < 0)
						{
							equal = false;
						}

						if (equal && m_ComparsionTypes[i] == "only")
						{
							equal = ((string[]) value).Length == 1;
						}
					}
				}
				else if (value is string)
				{
					// Single strings, unlike arrays, are compared ignoring case under the current
					// culture.
					if (!string.Equals((string)value, (string)m_Values[i], StringComparison.CurrentCultureIgnoreCase))
					{
						equal = false;
					}
				}
				else if (value is int && m_ComparsionTypes[i] == "gte")
				{
					// "gte" passes when data is at least the configured value; ints with other
					// comparison types fall through to plain equality.
					if ((int) value < (int) m_Values[i])
					{
						equal = false;
					}
				}
				else if (value is int && m_ComparsionTypes[i] == "lte")
				{
					// "lte" passes when data is at most the configured value.
					if ((int) value > (int) m_Values[i])
					{
						equal = false;
					}
				}
				else if (!object.Equals(value, m_Values[i]))
				{
					equal = false;
				}

				// An inverted condition fails the rule when it matches; a normal one fails it when
				// it doesn't.
				if (m_InvertFlags[i] && equal)
				{
					return false;
				}
				else if (!m_InvertFlags[i] && !equal)
				{
					return false;
				}
			}

			return true;
		}
	}
	/// <summary>
	/// Declares one event type's ordered fields; each event child's position is the index into the
	/// data arrays passed to ProcessEvent.
	/// </summary>
	public class Scheme
	{
		Type[] m_Types;
		string[] m_Names;

		public Scheme(XmlNode xmlNode)
		{
			XmlNodeList events = xmlNode.SelectNodes("event");

			m_Types = new Type[events.Count];
			m_Names = new string[events.Count];
			for (int i = 0; i < events.Count; i++)
			{
				string name = events[i].GetStringAttribute("key", string.Empty);
				string type = events[i].GetStringAttribute("type", string.Empty);

				m_Names[i] = name;

				switch (type)
				{
					case "string[]":
						m_Types[i] = typeof(string[]);
						break;
					case "string":
						m_Types[i] = typeof(string);
						break;
					case "int":
						m_Types[i] = typeof(int);
						break;
					case "int[]":
						m_Types[i] = typeof(int[]);
						break;
					case "bool":
						m_Types[i] = typeof(bool);
						break;
					case "bool[]":
						m_Types[i] = typeof(bool[]);
						break;
					default:
						// An unrecognized type throws, which aborts loading in Setup.
						throw new Exception(string.Format("Type {0} not found", type));
				}
			}
		}

		/// <summary>
		/// Resolves each key to its field index; an unknown key gives index -1, and indexing
		/// m_Types with it throws. Array fields convert the value to the element type, so for
		/// string[] it stays the raw string and Rule splits it later.
		/// </summary>
		public Rule CompileRule(XmlNode node, string ruleName)
		{
			XmlNodeList events = node.SelectNodes("event");

			int[] indexes = new int[events.Count];
			object[] values = new object[events.Count];
			bool[] invertFlags = new bool[events.Count];
			string[] comparsionTypes = new string[events.Count];
			for (int i = 0; i < events.Count; i++)
			{
				string name = events[i].GetStringAttribute("key", string.Empty);
				string value = events[i].GetStringAttribute("value", string.Empty);
				bool invert = events[i].GetBoolAttribute("invert", false);
				string comparsionType = events[i].GetStringAttribute("comparsionType", string.Empty);

				int index = Array.IndexOf(m_Names, name);

				object val;
				if (m_Types[index].IsArray)
				{
					val = Convert.ChangeType(value, m_Types[index].GetElementType());
				}
				else
				{
					val = Convert.ChangeType(value, m_Types[index]);
				}

				indexes[i] = index;
				values[i] = val;
				invertFlags[i] = invert;
				comparsionTypes[i] = comparsionType;
			}

			return new Rule(indexes, values, invertFlags, comparsionTypes, ruleName);
		}
	}
	/// <summary>
	/// Counts rule passes inside a sliding time window and reports when the required number is
	/// reached.
	/// </summary>
	public class RuleTimer
	{
		List<long> m_Timestamps = new List<long>();
		long m_Timeout;
		int m_Count;

		public string name;

		public RuleTimer(string name, long timeout, int count)
		{
			m_Timeout = timeout;
			m_Count = count;
			this.name = name;
		}

		public static double FullClockTimeSeconds()
		{
			return FullClockTimeMiliseconds() / 1000.0;
		}

		/// <summary>
		/// Current time, miliseconds
		/// </summary>
		/// <returns>Current time, miliseconds</returns>
		public static long FullClockTimeMiliseconds()
		{
			// Milliseconds since a fixed local-time epoch, so changes to the system clock shift
			// it.
			return (long)(DateTime.Now - new DateTime(2000, 1, 1)).TotalMilliseconds;
		}

		/// <summary>
		/// Drops at most one expired timestamp per call, the oldest one, since stamps are appended
		/// in time order.
		/// </summary>
		public void Update()
		{
			if (m_Timestamps.Count > 0)
			{
				long now = FullClockTimeMiliseconds();
				if (now > m_Timestamps[0] + m_Timeout)
				{
					m_Timestamps.RemoveAt(0);
				}
			}
		}

		public int GetCount()
		{
			return m_Count;
		}

		public int GetSeconds()
		{
			// The timeout is stored in milliseconds (LoadTimers multiplies by 1000), and this
			// returns whole seconds.
			return (int)(m_Timeout / 1000);
		}

		/// <summary>
		/// With count 3, the third push still held returns true and empties the window. Expired
		/// stamps leave only through Update.
		/// </summary>
		public bool Push()
		{
			m_Timestamps.Add(FullClockTimeMiliseconds());
			if (m_Timestamps.Count >= m_Count)
			{
				m_Timestamps.Clear();
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// Drives rule, timer and reset bookkeeping from the XML definitions.
	/// </summary>
	class AchievementService : uFrame.Kernel.SystemServiceMonoBehavior
	{
		XmlDocument m_Document;

		List<RuleTimer> m_AllTimers = new List<RuleTimer>();

		/// <summary>
		/// Countdown in seconds to the next timer sweep; it is reset to m_TimersUpdateMax.
		/// </summary>
		float m_TimersUpdate = 1.0f;
		float m_TimersUpdateMax = 1.0f;

		/// <summary>
		/// Maps a rule name to the counter names that are zeroed whenever that rule passes.
		/// </summary>
		Dictionary<string, List<string>> m_Reseters = new Dictionary<string, List<string>>();

		Dictionary<string, List<RuleTimer>> m_Timers = new Dictionary<string, List<RuleTimer>>();
		/// <summary>
		/// Rule passes, timer completions, reset targets and realtime counters all share this one
		/// name space.
		/// </summary>
		Dictionary<string, int> m_Counters = new Dictionary<string, int>();
		Dictionary<string, List<Rule>> m_SchemeToRules = new Dictionary<string, List<Rule>>();
		Dictionary<string, Rule> m_Rules = new Dictionary<string, Rule>();
		Dictionary<string, Scheme> m_Schemes = new Dictionary<string, Scheme>();

		public override void Setup()
		{
			base.Setup();

			m_Document = new XmlDocument();
			// Disables resolution of external resources referenced by the document.
			m_Document.XmlResolver = null;
			m_Document.Load(PathUtils.GetPath("data/achievements.xml"));

			// Order matters: rules need m_Schemes and m_SchemeToRules, and timers need the
			// per-rule lists in m_Timers that LoadRules creates.
			LoadSchemes();
			LoadRules();
			LoadTimers();
			LoadReseters();
		}

		/// <summary>
		/// Unity calls this every frame; all timers are swept once each m_TimersUpdateMax seconds,
		/// not every frame.
		/// </summary>
		public void Update()
		{
			m_TimersUpdate -= Time.deltaTime;
			if (m_TimersUpdate <= 0)
			{
				m_TimersUpdate = m_TimersUpdateMax;
				for (int i = 0; i < m_AllTimers.Count; i++)
				{
					m_AllTimers[i].Update();
				}
			}
		}

		public void LoadReseters()
		{
			XmlNodeList resets = m_Document.DocumentElement.SelectNodes("resets/reset");
			for (int i = 0; i < resets.Count; i++)
			{
				string ruleName = resets[i].GetStringAttribute("rule", string.Empty);
				List<string> counters = new List<string>();

				XmlNodeList countersXml = resets[i].SelectNodes("counter");
				for (int ii = 0; ii < countersXml.Count; ii++)
				{
					counters.Add(countersXml[ii].GetStringAttribute("name", string.Empty));
				}

				// Two reset entries for the same rule make Add throw.
				m_Reseters.Add(ruleName, counters);
			}
		}

		public void LoadSchemes()
		{
			XmlNodeList schemes = m_Document.DocumentElement.SelectNodes("schemes/scheme");
			for (int i = 0; i < schemes.Count; i++)
			{
				string name = schemes[i].GetStringAttribute("name", string.Empty);
				Scheme scheme = new Scheme(schemes[i]);
				m_Schemes.Add(name, scheme);
				m_SchemeToRules.Add(name, new List<Rule>());
			}
		}

		public void LoadRules()
		{
			XmlNodeList rules = m_Document.DocumentElement.SelectNodes("rules/rule");
			for (int i = 0; i < rules.Count; i++)
			{
				string name = rules[i].GetStringAttribute("name", string.Empty);
				string schemeName = rules[i].GetStringAttribute("scheme", string.Empty);
				string defaultCount = rules[i].GetStringAttribute("defaultCount", string.Empty);

				// An unknown scheme name throws, and a duplicate rule name throws at m_Rules.Add.
				Scheme scheme = m_Schemes[schemeName];
				Rule rule = scheme.CompileRule(rules[i], name);
				m_Rules.Add(name, rule);
				m_SchemeToRules[schemeName].Add(rule);

				if (!m_Counters.ContainsKey(name))
				{
					if (!string.IsNullOrEmpty(defaultCount))
					{
						// defaultCount is the rule counter's starting value; empty means 0, and
						// non-numeric text throws.
						m_Counters.Add(name, int.Parse(defaultCount));
					}
					else
					{
						m_Counters.Add(name, 0);
					}
				}

				m_Timers.Add(name, new List<RuleTimer>());
			}
		}

		public void LoadTimers()
		{
			XmlNodeList timers = m_Document.DocumentElement.SelectNodes("timers/timer");
			for (int i = 0; i < timers.Count; i++)
			{
				string name = timers[i].GetStringAttribute("name", string.Empty);
				string rule = timers[i].GetStringAttribute("rule", string.Empty);
				string timeout = timers[i].GetStringAttribute("timeout", string.Empty);
				string count = timers[i].GetStringAttribute("count", string.Empty);

				// The timeout attribute is in seconds. An empty timeout or count throws on parse,
				// and a rule name with no list in m_Timers throws.
				RuleTimer timer = new RuleTimer(name, long.Parse(timeout) * 1000, int.Parse(count));
				m_Timers[rule].Add(timer);
				m_AllTimers.Add(timer);

				// A timer's completion counter starts at 0 unless a rule with the same name
				// already owns that key.
				if (!m_Counters.ContainsKey(name))
				{
					m_Counters.Add(name, 0);
				}
			}
		}

		/// <summary>
		/// eventName selects a scheme, and data must follow its field order. For each passing rule,
		/// its counter rises by 1, each of its timers is pushed, a completing timer bumps its own
		/// counter, and then its reset counters are zeroed. One update event is published per
		/// passing rule.
		/// </summary>
		public void ProcessEvent(string eventName, object[] data)
		{
			if (m_SchemeToRules.ContainsKey(eventName))
			{
				List<Rule> rules = m_SchemeToRules[eventName];

				for (int i = 0; i < rules.Count; i++)
				{
					bool pass = rules[i].CheckEvent(data);
					if (pass)
					{
						m_Counters[rules[i].name] += 1;

						for (int ii = 0; ii < m_Timers[rules[i].name].Count; ii++)
						{
							bool timerPass = m_Timers[rules[i].name][ii].Push();
							if (timerPass)
							{
								m_Counters[m_Timers[rules[i].name][ii].name] += 1;
							}
						}

						if (m_Reseters.ContainsKey(rules[i].name))
						{
							for (int ii = 0; ii < m_Reseters[rules[i].name].Count; ii++)
							{
								// Resets run after the increments, so a rule that lists its own
								// counter ends at 0. Names not yet present are created at 0.
								m_Counters[m_Reseters[rules[i].name][ii]] = 0;
							}
						}

						Publish(new AchievementUpdateEvent());
					}
				}
			}
		}

		/// <summary>
		/// Linear search by timer name; the seconds and count getters below return 0 for unknown
		/// names.
		/// </summary>
		public bool IsTimer(string ev)
		{
			for (int i = 0; i < m_AllTimers.Count; i++)
			{
				if (m_AllTimers[i].name == ev)
				{
					return true;
				}
			}

			return false;
		}

		public int GetTimerSeconds(string ev)
		{
			for (int i = 0; i < m_AllTimers.Count; i++)
			{
				if (m_AllTimers[i].name == ev)
				{
					return m_AllTimers[i].GetSeconds();
				}
			}

			return 0;
		}

		public int GetTimerCount(string ev)
		{
			for (int i = 0; i < m_AllTimers.Count; i++)
			{
				if (m_AllTimers[i].name == ev)
				{
					return m_AllTimers[i].GetCount();
				}
			}

			return 0;
		}

		public int GetCount(string ev)
		{
			int val = 0;
			// TryGetValue leaves val at 0 for unknown names.
			m_Counters.TryGetValue(ev, out val);
			return val;
		}

		public void SetRealtimeCounter(string counter, int value)
		{
			// Overwrites or creates the counter without consulting rules, timers or resets.
			m_Counters[counter] = value;
			Publish(new AchievementUpdateEvent());
		}

		public void IncreaseRealtimeCounter(string counter, int value)
		{
			// The key must be created first because += on a missing key would throw.
			if (!m_Counters.ContainsKey(counter))
			{
				m_Counters[counter] = 0;
			}
			m_Counters[counter] += value;
			Publish(new AchievementUpdateEvent());
		}
	}
}
