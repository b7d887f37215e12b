/*
 * Reflection helpers that turn template field and column descriptions into printed labels and cell
 * text. Both print-name overloads resolve a label in the same order: explicit text on the template
 * element, then a non-blank QuasaliaPrintNameAttribute on the named property of the given type,
 * then the raw field name. EGetValue reads the named property from a row object and applies the
 * column's format specifier.
 */
using System.Reflection;
using GarlaLin.Attributes;
using GarlaLin.Blocks;
using System;
using System.Linq;

namespace GarlaLin.Extensions
{
    public static class Extension
    {
        /// <summary>
        /// 获得要打印出的名字
        /// </summary>
        /// <param name="quasaliaInfoField">BWP要打印出的名字</param>
        /// <param name="type">类的类型</param>
        /// <returns>返回可打印的名字</returns>
        public static string EGetQuasaliaPrintName(this QuasaliaInfoField quasaliaInfoField,Type type )
        {
                                    
            // Explicit text in the template takes precedence; whitespace-only text counts as
            // unset.
            if (!string.IsNullOrWhiteSpace(quasaliaInfoField.QuasaliaPrintName))
            {
                return quasaliaInfoField.QuasaliaPrintName;
            }
            var property = type.GetProperty(quasaliaInfoField.QuasaliaFieldName);
            if(property !=null)
            {
               // inherit is false, so only attributes declared on the property itself are read.
               var attrs= property.GetCustomAttributes(typeof(QuasaliaPrintNameAttribute), false).Cast<QuasaliaPrintNameAttribute>().ToList();
               if (attrs.Count>0)
               {
                  var name= attrs[0].Name ;
                  if (!string.IsNullOrWhiteSpace(name))
                  {
                      return name;
                  }
               }
            }
            // Used when there is no explicit text, no matching property or no usable attribute
            // name, so the property name itself is printed.
            return quasaliaInfoField.QuasaliaFieldName;
        }


        /// <summary>
        /// 获得要打印出的列中文信息
        /// </summary>
        /// <param name="quasaliaColumn">打印列信息</param>
        /// <param name="type">Type类型</param>
        /// <returns></returns>
        public static string EGetQuasaliaPrintName(this QuasaliaColumn quasaliaColumn, Type type)
        {
            if (!string.IsNullOrWhiteSpace(quasaliaColumn.QuasaliaHeaderText))
            {
                return quasaliaColumn.QuasaliaHeaderText;
            }
            // Same lookup as the info-field overload; for table columns the caller passes the row
            // element type, not the data object's type.
            var property = type.GetProperty(quasaliaColumn.QuasaliaFieldName);
            if (property != null)
            {
                var attrs = property.GetCustomAttributes(typeof(QuasaliaPrintNameAttribute), false).Cast<QuasaliaPrintNameAttribute>().ToList();
                if (attrs.Count > 0)
                {
                    var name = attrs[0].Name;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        return name;
                    }
                }
            }
            return quasaliaColumn.QuasaliaFieldName;
        }
        /// <summary>
        /// 获得属性的值
        /// </summary>
        /// <param name="quasaliaColumn"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string EGetValue(this QuasaliaColumn quasaliaColumn, Type type, object  o)
        {
           var property=type.GetProperty(quasaliaColumn.QuasaliaFieldName);
           if (property != null)
           {
               var v=property.GetValue(o, null);
               string strFormat="{0}";
               if (!string.IsNullOrEmpty(quasaliaColumn.Format))
               {
                   // Format N2 becomes {0:N2}, so 3.5 prints as 3.50 with the current culture's
                   // separator; a null value formats as an empty string.
                   strFormat = "{0:{format}}".Replace("{format}", quasaliaColumn.Format);
               }
               return string.Format(strFormat,v);
           }
           // A column that names a property the row type lacks stops rendering with an exception.
           throw new Exception("不存在属性:"+quasaliaColumn.QuasaliaFieldName);
        }
    }
}
