/*
 * Builds literal INSERT and UPDATE text for an entity of type T using reflection, naming the table
 * after T. Only properties that are non-null, are not the key field, and appear in the supplied
 * column list are written. Values are rendered by type: bare digits for digit-only non-string
 * values, 1 or 0 for bool, quoted yyyy-MM-dd HH:mm:ss text for DateTime, and quoted text with
 * doubled single quotes otherwise. The statement shapes match those produced by BaseRepository's
 * builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DataAccessService.Repository
{
    public class MsSQLEntityRepository
    {

        /// <summary>
        /// idField is lower-cased without a check here, so it must not be null. A key property
        /// named Id is skipped when idField is ID.
        /// </summary>
        public string GetInsertSql<T>(T item, string idField, List<string> tableColumns)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into ");
            sb.Append(typeof(T).Name + " (");


            // Used only to list T's properties; its values are never read.
            T newItem = (T)Activator.CreateInstance(typeof(T));
            System.Reflection.PropertyInfo[] PropertyInfos = newItem.GetType().GetProperties();
            string updateField = string.Empty;
            string updateValue = string.Empty;
            foreach (System.Reflection.PropertyInfo pi in PropertyInfos)
            {
                if (pi.Name.ToLower() == idField.ToLower())
                {
                    continue;
                }
                var value = pi.GetValue(item, null);
                if (value == null)
                {
                    continue;
                }
                if (!tableColumns.Any(x => x.ToUpper() == pi.Name.ToUpper()))
                {
                    continue;
                }
                Regex r = new Regex(@"^[0-9]+$");
                var match = r.Match(value.ToString());
                // An int 7 gives 7 and a long 120 gives 120, but a decimal 1.5 gives '1.5' because
                // the dot fails the digits-only pattern.
                if (match.Success && !Object.Equals(value.GetType(), typeof(string)))
                {
                    updateValue += string.Format("{0},", value);
                }
                else if (Object.Equals(value.GetType(), typeof(bool)))
                {
                    updateValue += string.Format("{0},", (bool)value ? "1" : "0");
                }
                else if (Object.Equals(value.GetType(), typeof(DateTime)))
                {
                    updateValue += string.Format("'{0}',", Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    updateValue += string.Format("'{0}',", value.ToString().Replace("'", "''"));
                }

                updateField += pi.Name + ",";

            }
            // If nothing was kept, the trailing-comma trim is skipped and the values list stays
            // empty.
            if (!string.IsNullOrEmpty(updateField))
            {
                updateField = updateField.Substring(0, updateField.Length - 1);
                updateValue = updateValue.Substring(0, updateValue.Length - 1);
            }
            sb.Append(updateField);
            sb.Append(" ) values (");
            sb.Append(updateValue);
            sb.Append(")");

            return sb.ToString();
        }

        public string GetUpdateSql<T>(T item, string idField, string id, List<string> tableColumns)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ");
            sb.Append(typeof(T).Name + " set ");

            T newItem = (T)Activator.CreateInstance(typeof(T));
            System.Reflection.PropertyInfo[] PropertyInfos = newItem.GetType().GetProperties();

            foreach (System.Reflection.PropertyInfo pi in PropertyInfos)
            {
                if (pi.Name.ToLower() == idField.ToLower())
                {
                    continue;
                }
                var value = pi.GetValue(item, null);
                if (value == null)
                {
                    continue;
                }
                if (!tableColumns.Any(x => x.ToUpper() == pi.Name.ToUpper()))
                {
                    continue;
                }
                Regex r = new Regex(@"^[0-9]+$");
                var match = r.Match(value.ToString());
                if (match.Success && !Object.Equals(value.GetType(), typeof(string)))
                {
                    sb.Append(string.Format("{0}={1},", pi.Name, value.ToString()));
                }
                else if (Object.Equals(value.GetType(), typeof(bool)))
                {
                    sb.Append(string.Format("{0}={1},", pi.Name, (bool)value ? "1" : "0"));
                }
                else if (Object.Equals(value.GetType(), typeof(DateTime)))
                {
                    // A DateTime's text contains separators, so it never matches the digit pattern
                    // and always reaches this branch.
                    sb.Append(string.Format("{0}='{1}',", pi.Name, Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss")));
                }
                else
                {
                    sb.Append(string.Format("{0}='{1}',", pi.Name, value.ToString().Replace("'", "''")));
                }
            }
            // Drops the final comma. With no kept property, it drops the space after set instead.
            string sql = sb.ToString().Substring(0, sb.ToString().Length - 1);
            sql += string.Format(" where {0}=@id", idField);
            return sql;
        }
    }

}
