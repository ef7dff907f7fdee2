/*
 * Two metadata attributes: WBCommand marks methods with a command name, usage text and pattern
 * flag, and WBClassAlias gives a class an alternate name.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class WBCommand : Attribute {
    public string name;
    public string usage;
    public bool pattern;

    public WBCommand(string name, string usage, bool pattern = false) {
        this.name = name;
        this.usage = usage;
        this.pattern = pattern;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class WBClassAlias : Attribute {
    public string name;

    public WBClassAlias(string name) {
        this.name = name;
    }
}
