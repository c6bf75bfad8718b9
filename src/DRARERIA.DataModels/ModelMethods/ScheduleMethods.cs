/*
 * Typed data access for Schedule rows, inheriting every operation from BaseModelMethods.
 */
using DRARERIA.DataModels.Models;
using SQLiteNetExtensions.Extensions;
using System.Linq.Expressions;

namespace DRARERIA.DataModels.ModelMethods
{
    public class ScheduleMethods: BaseModelMethods<Schedule>
    {
    }
}
