/*
 * Renders any object or sequence as an HTML table with an inline stylesheet and writes it to a
 * stream as UTF-8. ToHtml picks an item type for the table id and calls ToHtmlTable, which builds
 * a header row from the first item and one value row per item through ToHtmlRow. Each cell is a
 * nested table for a class-typed value (ToObjectInnerHtml, recursively) or for a sequence, a link
 * for http or https text, or the HTML-encoded text of the value.
 */
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace VALNEVIK.AccountRight.API.Core.Formatters
{
    public static class HtmlExtensions
    {
        public static void ToHtml(this object value, Stream writeStream)
        {
            string html = @"<style type = ""text/css""> 
    .tableStyle { border: solid 3 white; font-family:Arial; } 
    tr.headerStyle { background-color:#D3D3D3 }
    tr.rowStyle { background-color:#B2B2B2; border: solid 1 black; }
    tr.alternate { background-color:#6B6B6B; border: solid 1 black; }
</style>";

            IEnumerable enumerable = value is IEnumerable ? value as IEnumerable : new[] { value };
            var enumerableType = enumerable.GetType();
            // For a generic sequence the first type argument names the table, e.g. List<Invoice>
            // gives id='Invoice'; arrays are not generic, so the type of the first element is
            // used, with typeof(object) passed to Maybe as the fallback.
            var itemType = enumerableType.IsGenericType
                    ? enumerableType.GetGenericArguments().First()
                    : (enumerable as IEnumerable<object>).Maybe(a => a.FirstOrDefault()).Maybe(a => a.GetType(), typeof(object));

            html += enumerable.ToHtmlTable(itemType, "tableStyle", "headerStyle", "rowStyle", "alternate");

            var bytes = Encoding.UTF8.GetBytes(html);
            writeStream.Write(bytes, 0, bytes.Length);
            writeStream.Flush();
        }

        private static string ToHtmlTable(this IEnumerable list, Type itemType = null, string tableStyle = "", string headerStyle = "", string rowStyle = "", string alternateRowStyle = "")
        {
            var enumerable = list.Cast<object>().ToList();
            var firstValue = enumerable.FirstOrDefault();
            
            // With no type passed in, an empty sequence leaves itemType null and an empty string
            // is returned, which is how an empty nested collection renders as an empty cell.
            itemType = itemType ?? firstValue.Maybe(a => a.GetType());
            enumerable = firstValue != null ? enumerable : new List<object>() { "Empty" };
            if (itemType == null) return string.Empty;

            var sb = new StringBuilder();

            sb.AppendFormat("<table id='{0}'{1}>", itemType.Name, string.IsNullOrEmpty(tableStyle) ? string.Empty : string.Format(" class='{0}'", tableStyle));

            // An empty sequence with a known type still renders a table: the header is built from
            // an empty string and a single row reads Empty.
            if (firstValue == null)
            {
                firstValue = "";
                enumerable = new List<object>() { "Empty" };
            }

            sb.Append(firstValue.ToHtmlHeaderRow(headerStyle));
            int counter = 0;

            // The counter is incremented before the check, so the first row gets rowStyle, the
            // second alternateRowStyle, and so on.
            foreach (var value in enumerable)
            {
                sb.Append(value.ToHtmlValueRow((++counter % 2) == 0, rowStyle, alternateRowStyle));
            }
            sb.Append("</table>");
            return sb.ToString();
        }

        private static IEnumerable<PropertyInfo> GetReadProperties(this object _this)
        {
            return _this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(a => a.GetGetMethod(false) != null);
        }

        private static string ToHtmlRow(this object _this, Func<string> rowStyleFunc, Func<PropertyInfo, string> getCellFunc)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<tr{0}>", rowStyleFunc.Invoke());

            // Strings and value types are written as encoded text directly inside the row with no
            // cells; for the header row this means the first value itself stands in as the header.
            if (_this is string || !_this.GetType().IsClass)
            {
                sb.Append(WebUtility.HtmlEncode(_this.ToString()));
            }
            else
            {
                foreach (var property in _this.GetReadProperties())
                {
                    sb.Append(getCellFunc.Invoke(property));
                }
            }

            sb.AppendFormat("</tr>");
            return sb.ToString();
        }

        private static string ToHtmlHeaderRow(this object _this, string headerStyle = "")
        {
            return ToHtmlRow(_this, () => string.IsNullOrWhiteSpace(headerStyle) ? string.Empty : string.Format(" class='{0}'", headerStyle), e => string.Format("<th>{0}</th>", e.Name));
        }

        private static string ToHtmlValueRow(this object _this, bool useAlternate, string rowStyle = "", string alternateRowStyle = "")
        {
            return _this.ToHtmlRow(() =>
            {
                // Classes are applied only when both styles are given; with either one blank, rows
                // carry no class at all.
                if (!string.IsNullOrWhiteSpace(rowStyle) && !string.IsNullOrWhiteSpace(alternateRowStyle))
                {
                    return string.Format(" class='{0}'", useAlternate ? alternateRowStyle : rowStyle);
                }

                return string.Empty;
            }, a =>
            {
                var htmlResult = a.GetValue(_this).ToObjectInnerHtml();
                if (!string.IsNullOrEmpty(htmlResult))
                {
                    return htmlResult;
                }
                htmlResult = a.GetValue(_this).ToInnerHtml();

                if (htmlResult.StartsWith("http://") || htmlResult.StartsWith("https://"))
                {
                    return "<td><a href=\"" + htmlResult +"\">"+htmlResult+"</a></td>";
                }
                return string.Format("<td>{0}</td>", htmlResult);
            });
        }

        private static string ToObjectInnerHtml(this object _this)
        {
            // Only non-null, class-typed, non-sequence objects whose type name does not contain
            // "uri" get a nested table; anything else returns empty so the caller falls back to
            // plain rendering.
            if (!_this.ValidateLinkObject()) return string.Empty;

            // Properties whose names contain "uri" are left out, and if none remain the empty
            // result again sends the caller to the fallback.
            var propertyInfos = _this.GetType()
                                        .GetProperties()
                                        .Where(x => !IsUriObject(x.Name))
                                        .ToList();

            if (!propertyInfos.Any()) return string.Empty;
            
            var sb = new StringBuilder();
            sb.Append("<tr>");

            foreach (var propertyName in propertyInfos.Select(item => item.Name))
            {
                sb.Append(string.Format("<td>{0}</td>", propertyName));
            }
            sb.Append("</tr><tr>");

            string htmlResult;

            foreach (var propertyInfo in propertyInfos)
            {
                htmlResult = propertyInfo.GetValue(_this).ToObjectInnerHtml();

                sb.Append(!string.IsNullOrEmpty(htmlResult) ? 
                                        string.Format("{0}", htmlResult) : 
                                        string.Format("<td>{0}</td>", propertyInfo.GetValue(_this).ToInnerHtml()));
            }

            sb.Append("</tr>");

            return string.Format("<td><table>{0}</table></td>", sb);
        }

        private static bool ValidateLinkObject(this object _this)
        {
            return _this != null && _this.GetType().IsClass && !(_this is IEnumerable) && !IsUriObject(_this.GetType().Name);
        }

        private static bool IsUriObject(string objectName)
        {
            // The match is case-insensitive and anywhere in the name, so "Uri", "ResourceUri" and
            // "UriList" all count.
            return objectName.ToLower().Contains("uri");
        }

        private static string ToInnerHtml(this object _this)
        {
            string htmlResult = WebUtility.HtmlEncode(_this as string);

            if (!(_this is string))
            {
                // A non-string sequence becomes a nested table through ToHtmlTable, and any other
                // value is encoded from ToString, with null giving an empty string through the
                // Maybe fallback.
                htmlResult = (_this as IEnumerable).Maybe(a => ToHtmlTable(a)) ?? WebUtility.HtmlEncode(_this.Maybe(a => a.ToString(), string.Empty));
            }

            return htmlResult;
        }
    }
}
