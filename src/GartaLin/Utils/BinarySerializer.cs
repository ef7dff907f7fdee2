/*
 * Saves values in a small self-describing binary form: each value starts with a tag byte, then
 * its data. Covered are null, bool, int, long, float, double, string, enums, Hashtable, List<T>,
 * one-dimensional arrays, and [Serializable] classes and structs, which are written as their type
 * name and their public and private fields by name. Reading builds the same types back, so a
 * Hashtable's values keep their types, and a class is created without running its constructor.
 * The string forms, which the game keeps in PlayerPrefs, are Base64; the file forms are raw bytes.
 * A read that fails is logged and gives null (default for a value type).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GartaLin.Utils
{
    /// <summary>
    /// Values are written as a tree, with a tag before every value, list item and field. A
    /// reference reached twice is written twice and is read back as two separate objects.
    /// </summary>
    public static class BinarySerializer
    {
        /// <summary>
        /// Each tag is stored as its byte value, which follows declaration order. Reordering or
        /// inserting members changes what saved data decodes to.
        /// </summary>
        private enum Tag : byte { Null, Bool, Int, Long, Float, Double, String, Enum, Table, List, Array, Object }

        /// <summary>
        /// With these flags, GetFields returns the type's own public and private fields and its
        /// inherited non-private ones. Private fields of base classes are neither written nor
        /// restored.
        /// </summary>
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static string Serialize(object obj)
        {
            // Errors from writing reach the caller, such as NotSupportedException for an
            // unsupported type. Only the reading methods catch and log.
            return Convert.ToBase64String(ToBytes(obj));
        }

        public static T Deserialize<T>(string data)
        {
            try
            {
                // The cast unboxes, so the stored type must match T exactly. Data holding the int
                // 5, read as long, throws InvalidCastException, which is caught and gives 0.
                return (T)FromBytes(Convert.FromBase64String(data));
            }
            catch (Exception e)
            {
                Debug.Log("BinarySerializer: cannot read " + typeof(T).Name + ": " + e.Message);
                return default(T);
            }
        }

        public static void Serialize(string path, object obj)
        {
            // The full path is taken first because GetDirectoryName of a bare name like save.dat
            // is empty, and CreateDirectory throws on an empty string.
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, ToBytes(obj));
        }

        public static object Deserialize(string path)
        {
            try
            {
                return FromBytes(File.ReadAllBytes(path));
            }
            catch (Exception e)
            {
                Debug.Log("BinarySerializer: cannot read " + path + ": " + e.Message);
                return null;
            }
        }

        private static byte[] ToBytes(object obj)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                Write(writer, obj);
            }

            // Disposing the writer also closes the MemoryStream, but ToArray still returns its
            // contents after close.
            return stream.ToArray();
        }

        private static object FromBytes(byte[] bytes)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
            {
                return Read(reader);
            }
        }

        private static void Write(BinaryWriter w, object value)
        {
            switch (value)
            {
                case null: w.Write((byte)Tag.Null); break;
                case bool b: w.Write((byte)Tag.Bool); w.Write(b); break;
                case int i: w.Write((byte)Tag.Int); w.Write(i); break;
                case long l: w.Write((byte)Tag.Long); w.Write(l); break;
                case float f: w.Write((byte)Tag.Float); w.Write(f); break;
                case double d: w.Write((byte)Tag.Double); w.Write(d); break;
                case string s: w.Write((byte)Tag.String); w.Write(s); break;
                case Enum e:
                    w.Write((byte)Tag.Enum);
                    w.Write(e.GetType().FullName);
                    // The number is stored as a long whatever the enum's underlying type. A ulong
                    // enum value above long.MaxValue makes Convert throw OverflowException.
                    w.Write(Convert.ToInt64(e));
                    break;
                case Hashtable table:
                    w.Write((byte)Tag.Table);
                    w.Write(table.Count);
                    foreach (DictionaryEntry entry in table)
                    {
                        Write(w, entry.Key);
                        Write(w, entry.Value);
                    }
                    break;
                // Only rank-one arrays match; an int[,] reaches default, where IsArray makes it
                // throw.
                case Array array when array.Rank == 1:
                    w.Write((byte)Tag.Array);
                    // The element type is written so that even an empty array reads back typed.
                    // For example, new int[] { 1, 2 } becomes Array, System.Int32, 2, then Int 1
                    // and Int 2.
                    WriteItems(w, array.GetType().GetElementType(), array);
                    break;
                // Only List<T> itself matches, since a class derived from it is not a generic type
                // and goes to default.
                case IList list when list.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    w.Write((byte)Tag.List);
                    WriteItems(w, list.GetType().GetGenericArguments()[0], list);
                    break;
                default:
                    Type type = value.GetType();
                    // Primitives that no earlier case took are rejected here, such as byte, short,
                    // char or uint. Writing (byte)7 throws NotSupportedException.
                    if (type.IsPrimitive || type.IsArray || !type.IsDefined(typeof(SerializableAttribute), false))
                    {
                        throw new NotSupportedException("BinarySerializer cannot write " + type.FullName);
                    }

                    // Each kept field is written with its name, so reading matches fields by name
                    // and their order does not matter.
                    FieldInfo[] fields = type.GetFields(FieldFlags).Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false)).ToArray();
                    w.Write((byte)Tag.Object);
                    w.Write(type.FullName);
                    w.Write(fields.Length);
                    foreach (FieldInfo field in fields)
                    {
                        w.Write(field.Name);
                        Write(w, field.GetValue(value));
                    }
                    break;
            }
        }

        private static void WriteItems(BinaryWriter w, Type itemType, IList items)
        {
            w.Write(itemType.FullName);
            w.Write(items.Count);
            foreach (object item in items)
            {
                Write(w, item);
            }
        }

        private static object Read(BinaryReader r)
        {
            switch ((Tag)r.ReadByte())
            {
                case Tag.Null: return null;
                case Tag.Bool: return r.ReadBoolean();
                case Tag.Int: return r.ReadInt32();
                case Tag.Long: return r.ReadInt64();
                case Tag.Float: return r.ReadSingle();
                case Tag.Double: return r.ReadDouble();
                case Tag.String: return r.ReadString();
                case Tag.Enum: return Enum.ToObject(FindType(r.ReadString()), r.ReadInt64());
                case Tag.Table:
                {
                    Hashtable table = new Hashtable();
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        object key = Read(r);
                        table[key] = Read(r);
                    }
                    return table;
                }
                case Tag.Array:
                {
                    Type itemType = FindType(r.ReadString());
                    Array array = Array.CreateInstance(itemType, r.ReadInt32());
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(Read(r), i);
                    }
                    return array;
                }
                case Tag.List:
                {
                    // The list is typed by the stored element name. Adding an item whose type does
                    // not fit throws, and the public readers catch that.
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(FindType(r.ReadString())));
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        list.Add(Read(r));
                    }
                    return list;
                }
                case Tag.Object:
                {
                    Type type = FindType(r.ReadString());
                    // No constructor or field initializer runs, so a field absent from the data
                    // stays zero or null. A field declared as int hp = 10 that was not saved reads
                    // back as 0.
                    object obj = RuntimeHelpers.GetUninitializedObject(type);
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        // A name the type lacks still has its value read, which keeps the reader
                        // at the next field; the value is then dropped.
                        FieldInfo field = type.GetField(r.ReadString(), FieldFlags);
                        object value = Read(r);
                        if (field != null)
                        {
                            // For a struct, obj is a box, and SetValue changes that same box,
                            // which is what gets returned.
                            field.SetValue(obj, value);
                        }
                    }
                    return obj;
                }
                default:
                    throw new InvalidDataException("BinarySerializer: unknown tag");
            }
        }

        private static Type FindType(string name)
        {
            // Type.GetType with a bare full name searches only the calling assembly and the core
            // library. Other loaded assemblies are scanned next, and the first one that has the
            // name wins.
            Type type = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new TypeLoadException("BinarySerializer: no type " + name);
            }

            return type;
        }
    }
}
