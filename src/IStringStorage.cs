/*
 * The interface IniSectionAccessor declares. Nothing reads a store through it, so it has no
 * members: the typed reads by key name are IniSectionAccessor's own.
 */
public interface IStringStorage
{
}
