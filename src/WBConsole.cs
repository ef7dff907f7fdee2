/*
 * Runs console lines by matching their first word against static methods tagged with WBCommand.
 * GetCommands scans every type of this assembly on first use and caches what it finds. ExecuteLine
 * runs the first match in scan order, and an exception thrown inside that command is logged along
 * with the command's usage text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Debug console: runs the static [WBCommand] methods by their name. The words of a line are the
/// arguments, the first one is the command itself.
/// </summary>
public static class WBConsole
{
    private static List<KeyValuePair<WBCommand, MethodInfo>> commands;

    public static void ExecuteLine(string line)
    {
        string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }

        foreach (var command in GetCommands())
        {
            if (IsMatch(command.Key, words[0]))
            {
                try
                {
                    // All words go in as a single object[] argument, so each command method must
                    // take exactly one object[] parameter. A wrong signature makes Invoke throw
                    // something other than TargetInvocationException, which is not caught here.
                    command.Value.Invoke(null, new object[] { words.Cast<object>().ToArray() });
                }
                catch (TargetInvocationException e)
                {
                    LogError(words[0] + ": " + e.InnerException.Message + "\n" + command.Key.usage);
                }
                return;
            }
        }

        LogError("Unknown command: " + words[0]);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    private static bool IsMatch(WBCommand command, string name)
    {
        if (command.pattern)
        {
            // The name is wrapped in ^( )$ so the pattern must match the whole word. For example,
            // go|goto matches GOTO but not gotox.
            return Regex.IsMatch(name, "^(" + command.name + ")$", RegexOptions.IgnoreCase);
        }
        return string.Equals(command.name, name, StringComparison.OrdinalIgnoreCase);
    }

    private static List<KeyValuePair<WBCommand, MethodInfo>> GetCommands()
    {
        if (commands == null)
        {
            commands = new List<KeyValuePair<WBCommand, MethodInfo>>();
            foreach (Type type in typeof(WBConsole).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                {
                    WBCommand attribute = method.GetCustomAttribute<WBCommand>();
                    if (attribute != null)
                    {
                        commands.Add(new KeyValuePair<WBCommand, MethodInfo>(attribute, method));
                    }
                }
            }
        }
        return commands;
    }
}
