/*
 * Maps between entities and SQL using reflection. ConvertToEntity builds a new T for each row of a
 * DataSet's first table by matching writable property names to column names without regard to
 * case. GetInsertSql and GetUpdateSql go the other way: they walk the public properties of T and
 * write literal INSERT and UPDATE text for the table named after T. The builders skip any property
 * that is null, that is the key field, or that is not in the caller's column list. Service classes
 * inherit this class and call the builders after reading a table's column names.
 */
using DataAccessService.IService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Data;

namespace DataAccessService.Repository
{
    public class BaseRepository
    {
        /// <summary>
        ///将dataset转换成实体集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        public List<T> ConvertToEntity<T>(DataSet dataSet)
        {
            // A null DataSet, or one without tables, yields null. A table with no rows yields an
            // empty list. Only Tables[0] is ever read.
            if (dataSet == null || dataSet.Tables.Count == 0) return null;

            foreach (DataColumn col in dataSet.Tables[0].Columns)
            {
                // Column names are upper-cased in place, so the caller's DataSet is changed.
                // Together with pi.Name.ToUpper() below, this lets a property Name match a column
                // NAME or name.
                col.ColumnName = col.ColumnName.ToUpper();
            }

            List<T> tList = new List<T>();

            for (int n = 0; n < dataSet.Tables[0].Rows.Count; n++)
            {

                DataRow dr = dataSet.Tables[0].Rows[n];

                // T needs a public parameterless constructor, or Activator.CreateInstance throws.
                T t = (T)Activator.CreateInstance(typeof(T));

                PropertyInfo[] propertys = t.GetType().GetProperties();
                foreach (PropertyInfo pi in propertys)
                {
                    // Read-only properties, and properties with no matching column, keep whatever
                    // value the constructor gave them.
                    if (!pi.CanWrite) continue;

                    if (!dataSet.Tables[0].Columns.Contains(pi.Name.ToUpper())) continue;

                    // The test is on the type name, so a bool? property (type name Nullable`1)
                    // goes to the other branch.
                    if (pi.PropertyType.Name == "Boolean")
                    {
                        var cell = dr[pi.Name.ToUpper()];
                        // A bool cell is used as is. Any other cell counts as true only if its
                        // text is exactly "1", so "0", "true" and DBNull (whose text is empty) all
                        // give false.
                        pi.SetValue(t, cell is bool ? (bool)cell : cell.ToString() == "1", null);
                    }
                    else
                    {
                        // DBNull cells are skipped and the property keeps its default. Other
                        // values are assigned unconverted, so the column's CLR type must be
                        // assignable to the property type or SetValue throws.
                        if (dr[pi.Name.ToUpper()] != DBNull.Value)
                            pi.SetValue(t, dr[pi.Name.ToUpper()], null);
                    }
                }
                tList.Add(t);
            }

            return tList;
        }

        /// <summary>
        /// 获取插入语句
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <param name="idField"></param>
        /// <param name="tableColumns"></param>
        /// <returns></returns>
        public string GetInsertSql<T>(T item, string idField, List<string> tableColumns)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into ");
            sb.Append(typeof(T).Name + " (");


            // A fresh T is built only to read the property list. The properties therefore come
            // from T, not from item's runtime type when item derives from T.
            T newItem = (T)Activator.CreateInstance(typeof(T));
            PropertyInfo[] PropertyInfos = newItem.GetType().GetProperties();
            string updateField = string.Empty;
            string updateValue = string.Empty;
            foreach (PropertyInfo pi in PropertyInfos)
            {
                // A null or empty idField excludes nothing. Otherwise the key property is matched
                // without regard to case and left out of the column list.
                if (!string.IsNullOrEmpty(idField) && pi.Name.ToLower() == idField.ToLower())
                {
                    continue;
                }
                var value = pi.GetValue(item, null);
                // A property whose value is null is not named in the statement at all.
                if (value == null)
                {
                    continue;
                }
                // Only properties whose name is a table column (compared without regard to case)
                // are written, so tableColumns must not be null.
                if (!tableColumns.Any(x => x.ToUpper() == pi.Name.ToUpper()))
                {
                    continue;
                }

                Regex r = new Regex(@"^[0-9]+$");
                var match = r.Match(value.ToString());
                // Digit-only text from a non-string value is written bare: an int 42 gives 42. A
                // value of -5 or 3.5 fails the pattern and falls to the quoted branch as '-5' or
                // '3.5'. A string "007" stays quoted. A bool's text is True or False, which never
                // matches, so bools reach the next branch.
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
                    // DateTime values are written quoted in the form yyyy-MM-dd HH:mm:ss, so
                    // fractions of a second are dropped.
                    updateValue += string.Format("'{0}',", Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    // Everything else is quoted, with single quotes doubled: O'Brien becomes
                    // 'O''Brien'.
                    updateValue += string.Format("'{0}',", value.ToString().Replace("'", "''"));
                }

                // The field and value lists each gain one entry per kept property, which keeps
                // column and value positions aligned.
                updateField += pi.Name + ",";

            }
            // Each list ends with a comma, which is removed here. If no property was kept, both
            // lists stay empty and the text is insert into T ( ) values ().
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
            PropertyInfo[] PropertyInfos = newItem.GetType().GetProperties();

            foreach (PropertyInfo pi in PropertyInfos)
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
                    sb.Append(string.Format("{0}='{1}',", pi.Name, Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss")));
                }
                else
                {
                    sb.Append(string.Format("{0}='{1}',", pi.Name, value.ToString().Replace("'", "''")));
                }
            }
            // Removes the last character, normally the trailing comma. When no property was kept,
            // that character is the space after set.
            string sql = sb.ToString().Substring(0, sb.ToString().Length - 1);
            // The key column name goes into the text; only its value is a parameter.
            sql += string.Format(" where {0}=@id", idField);
            return sql;
        }
    }
}
