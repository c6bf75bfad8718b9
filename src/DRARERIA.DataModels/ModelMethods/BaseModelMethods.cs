/*
 * Generic data access over the shared SQLite connection in Dal.Conn. Each public method takes
 * Dal.dbLock, then reads or writes rows of T together with their related child rows, passing true
 * so the extension methods recurse through relationships. The private helpers take no lock
 * themselves; they are called only from SaveChanges while it holds the lock.
 */
using System.Collections.Generic;
using System.Linq;
using SQLiteNetExtensions.Extensions;
using System.Linq.Expressions;
using DRARERIA.DataModels.Models;
using static DRARERIA.DRARERIA;

namespace DRARERIA.DataModels.ModelMethods
{
    public class BaseModelMethods<T> where T : BaseModelProperties, new()
    {
        public void SaveChanges(T o)
        {
            lock(Dal.dbLock)
            {
                // Id is an auto-increment key, so an Id of 0 marks an object never inserted;
                // otherwise the existing row is looked up to choose between insert and replace.
                if (o.Id == 0 || this.GetAllWithChildrenById(o.Id) == null)
                {
                    this.InsertWithChildren(o);
                }
                else
                {
                    this.InsertOrReplaceWithChildren(o);
                }
            }
        }

        /// <summary>
        /// Returns null when no row carries this GUID.
        /// </summary>
        public T GetByGUID(string GUID)
        {
            lock (Dal.dbLock)
            {
                return Dal.Conn.GetAllWithChildren<T>(x => x.GUID == GUID, true).FirstOrDefault();
            }
        }

        public int Delete(T o)
        {
            lock (Dal.dbLock)
            {
                return Dal.Conn.Delete<T>(o.Id);
            }
        }

        public List<T> GetAllWithChildren()
        {
            lock (Dal.dbLock)
            {
                return Dal.Conn.GetAllWithChildren<T>(null, true);
            }
        }

        private List<T> GetAllWithChildrenById(int id)
        {
            return Dal.Conn.GetAllWithChildren<T>(x => x.Id == id, true);
        }

        private void InsertWithChildren(T o)
        {
            Dal.Conn.InsertWithChildren(o, true);
        }


        private void InsertOrReplaceWithChildren(T o)
        {
            Dal.Conn.InsertOrReplaceWithChildren(o, true);
        }
    }
}
