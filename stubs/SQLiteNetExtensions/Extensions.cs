// Stand-in for SQLiteNetExtensions' read and write extensions: the one-to-many children
// that DRARERIA's models declare are read and written for real through sqlite-net.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ChildOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var rows = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var row in rows)
                ReadChildren(conn, row, recursive);
            return rows;
        }

        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.Insert(element);
            WriteChildren(conn, element, recursive);
        }

        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.InsertOrReplace(element);
            WriteChildren(conn, element, recursive);
        }

        static IEnumerable<PropertyInfo> ChildLists(Type type)
        {
            // Only OneToMany lists are read and written in this stub; SQLiteNetExtensions also
            // handles OneToOne, ManyToOne, ManyToMany and text-blob relationships.
            return type.GetProperties().Where(p => p.IsDefined(typeof(OneToManyAttribute), true));
        }

        static PropertyInfo ForeignKey(Type childType, Type parentType)
        {
            return childType.GetProperties().Single(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == parentType);
        }

        static int PrimaryKey(SQLiteConnection conn, object element)
        {
            return (int)conn.GetMapping(element.GetType()).PK.GetValue(element);
        }

        static void ReadChildren(SQLiteConnection conn, object parent, bool recursive)
        {
            foreach (var list in ChildLists(parent.GetType()))
            {
                var childType = list.PropertyType.GetGenericArguments()[0];
                var mapping = conn.GetMapping(childType);
                var column = mapping.FindColumnWithPropertyName(ForeignKey(childType, parent.GetType()).Name).Name;
                var children = (IList)Activator.CreateInstance(list.PropertyType);
                foreach (var child in conn.Query(mapping, "select * from \"" + mapping.TableName + "\" where \"" + column + "\" = ?", PrimaryKey(conn, parent)))
                {
                    // With recursive set, this stub follows every child list whatever its
                    // CascadeOperations, while SQLiteNetExtensions recurses only through
                    // relationships marked for cascade read.
                    if (recursive)
                        ReadChildren(conn, child, true);
                    children.Add(child);
                }
                list.SetValue(parent, children);
            }
        }

        static void WriteChildren(SQLiteConnection conn, object parent, bool recursive)
        {
            foreach (var list in ChildLists(parent.GetType()))
            {
                if (!(list.GetValue(parent) is IList children))
                    continue;
                var childType = list.PropertyType.GetGenericArguments()[0];
                var foreignKey = ForeignKey(childType, parent.GetType());
                foreach (var child in children)
                {
                    foreignKey.SetValue(child, PrimaryKey(conn, parent));
                    if (PrimaryKey(conn, child) == 0)
                        conn.Insert(child);
                    else
                        conn.Update(child);
                    if (recursive)
                        WriteChildren(conn, child, true);
                }
            }
        }
    }
}
