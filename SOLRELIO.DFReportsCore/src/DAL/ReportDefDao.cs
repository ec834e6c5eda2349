/*
 * Reads report definitions stored as XML files whose root element is ReportDef. GetList scans a
 * folder and turns each file's required Name and Title into a ReportInfo. A file that fails
 * becomes an entry built from its file name and the exception, so one bad file does not drop the
 * rest. GetReportDef fully loads a single file: each child of Parameters becomes a typed parameter
 * through CreateParam, plus the required SqlCommand. Any failure there is rethrown as one
 * ApplicationException naming the file. Every member is static and no state is shared between
 * calls.
 */
using SOLRELIO.DFReportsCore.Entities;
using SOLRELIO.DFReportsCore.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace SOLRELIO.DFReportsCore.DAL
{
    public class ReportDefDao
    {
        public static IList<ReportInfo> GetList(string dfReportPath)
        {
            var reportInfos = new List<ReportInfo>();

            // A missing folder gives an empty list instead of an exception.
            if (!Directory.Exists(dfReportPath))
            {
                return reportInfos;
            }

            // Directory.GetFiles with a pattern searches only the top folder, so subfolders are
            // not scanned.
            foreach (string file in Directory.GetFiles(dfReportPath, "*.xml"))
            {
                try
                {
                    XmlNode xmlRoot = OpenXmlRootNode(file);
                    ReportInfo reportInfo = CreateReportInfo(file, xmlRoot);
                    reportInfos.Add(reportInfo);
                }
                catch (Exception exc)
                {
                    // The catch is per file, so a malformed file adds an entry carrying its file
                    // name without extension and the error, and the loop continues.
                    reportInfos.Add(new ReportInfo(Path.GetFileNameWithoutExtension(file), exc));
                }
            }

            // LINQ orderby is a stable sort, so entries with equal titles keep the order the files
            // were returned in.
            var list = new List<ReportInfo>();
            list.AddRange(from m in reportInfos
                          orderby m.Title
                          select m);
            return list;
        }

        public static ReportDef GetReportDef(string file)
        {
            ReportDef reportDef;
            try
            {
                XmlNode xmlRoot = OpenXmlRootNode(file);
                // Parameters is looked up relative to the ReportDef root. A missing node is thrown
                // here and then wrapped by the catch below.
                XmlNode xmlParams = xmlRoot.SelectSingleNode("Parameters");
                if (xmlParams == null)
                {
                    throw new NullReferenceException(nameof(xmlParams));
                }

                var list = new List<IReportParam>();
                int index = 0;
                foreach (XmlElement childNode in xmlParams.ChildNodes)
                {
                    // The element's tag name becomes the parameter name, for example <StartDate
                    // Type="datetime"/> gives the name StartDate.
                    string name = childNode.Name;
                    // Absent attributes become empty strings, so later checks treat a missing
                    // Format exactly like an empty one.
                    string label = childNode.Attributes["Label"]?.Value ?? string.Empty;
                    string typeName = childNode.Attributes["Type"]?.Value ?? string.Empty;
                    string format = childNode.Attributes["Format"]?.Value ?? string.Empty;
                    string initialValue = childNode.Attributes["InitialValue"]?.Value ?? string.Empty;
                    string description = childNode.Attributes["Description"]?.Value ?? string.Empty;
                    // GetOptions returns null when there is no Options child. ThrowIfOptions
                    // relies on that null to accept non-option types.
                    IList<ReportParamOptionsItem> options = GetOptions(childNode.SelectSingleNode("Options"), initialValue);
                    // index++ numbers parameters from 0 in document order, so the third element
                    // gets index 2.
                    list.Add(CreateParam(index++, typeName, name, label, initialValue, format, description, options));
                }

                // This also enforces the required Name and Title when a single file is opened.
                ReportInfo reportInfo = CreateReportInfo(file, xmlRoot);
                reportDef = new ReportDef
                {
                    Id = reportInfo.Id,
                    Name = reportInfo.Name,
                    Title = reportInfo.Title,
                    Parameters = list.ToArray(),
                    SqlCommand = SelectSingleNodeInnerText(xmlRoot, "SqlCommand", required: true) ?? string.Empty
                };
            }
            catch (Exception innerException)
            {
                // Parse errors, missing tags and unknown parameter types all surface here as one
                // ApplicationException. The file path is formatted into the message and the
                // original error is kept as the inner exception.
                throw new ApplicationException(string.Format(Resources.ErrOpenFile, file), innerException);
            }

            return reportDef;
        }

        /// <summary>
        /// An absent Options node gives null, while an empty Options element gives an empty list.
        /// An item is marked selected when its Value equals the initial value exactly, which is an
        /// ordinal, case-sensitive comparison. For example, InitialValue "2" selects the item with
        /// Value "2", and every item sharing that value is marked. A missing Value gives null,
        /// which cannot match the non-null initial value passed from GetReportDef.
        /// </summary>
        private static List<ReportParamOptionsItem> GetOptions(XmlNode xmlOptions, string initialValue)
        {
            if (xmlOptions == null)
            {
                return null;
            }

            var list = new List<ReportParamOptionsItem>();
            foreach (XmlElement childNode in xmlOptions.ChildNodes)
            {
                string label = childNode.Attributes["Label"]?.Value;
                string value = childNode.Attributes["Value"]?.Value;
                list.Add(new ReportParamOptionsItem(label, value, value == initialValue));
            }

            return list;
        }

        private static ReportInfo CreateReportInfo(string file, XmlNode xmlRoot)
        {
            string name = SelectSingleNodeInnerText(xmlRoot, "Name", required: true) ?? string.Empty;
            string title = SelectSingleNodeInnerText(xmlRoot, "Title", required: true) ?? string.Empty;
            return new ReportInfo(file, name, title);
        }

        /// <summary>
        /// The whole file is loaded first, and XmlDocument.Load errors propagate unchanged.
        /// SelectSingleNode on the document matches only a root element named ReportDef.
        /// </summary>
        private static XmlNode OpenXmlRootNode(string file)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(file);
            return xmlDocument.SelectSingleNode("ReportDef") ?? throw new ApplicationException(string.Format(Resources.ErrXmlMissingTag, "ReportDef"));
        }

        /// <summary>
        /// InnerText joins all descendant text. When required is true, both a missing node and
        /// empty text throw, but whitespace-only text passes. When required is false, a missing
        /// node returns null.
        /// </summary>
        private static string SelectSingleNodeInnerText(XmlNode parentNode, string xpath, bool required)
        {
            if (xpath == null)
            {
                throw new ArgumentNullException(nameof(xpath));
            }

            string innerText = parentNode.SelectSingleNode(xpath)?.InnerText;
            if (required && string.IsNullOrEmpty(innerText))
            {
                throw new ApplicationException(string.Format(Resources.ErrXmlMissingTag, xpath));
            }

            return innerText;
        }

        /// <summary>
        /// The type name is lowercased before matching, so "Integer" and "INT" both select
        /// ReportParamInt. Format is rejected for string, bool and options types, and an Options
        /// node is rejected for every type except options. For example, Type="Bool" with
        /// Format="N0" throws ErrFormatNotAllowed.
        /// </summary>
        private static IReportParam CreateParam(int index, string typeName, string name, string label, string initialValue, string format, string description, IList<ReportParamOptionsItem> options)
        {
            switch ((typeName ?? string.Empty).ToLower())
            {
                case "string":
                    ThrowIfFormat(format, typeName);
                    ThrowIfOptions(options, typeName);
                    return new ReportParamString(index, name, label, initialValue, description);
                case "datetime":
                    ThrowIfOptions(options, typeName);
                    return new ReportParamDate(index, name, label, format, initialValue, description);
                case "long":
                case "int":
                case "integer":
                    ThrowIfOptions(options, typeName);
                    return new ReportParamInt(index, name, label, format, initialValue, description);
                case "double":
                case "single":
                case "number":
                case "float":
                    ThrowIfOptions(options, typeName);
                    return new ReportParamNumber(index, name, label, format, initialValue, description);
                case "bool":
                case "boolean":
                    ThrowIfFormat(format, typeName);
                    ThrowIfOptions(options, typeName);
                    return new ReportParamBoolean(index, name, label, initialValue, description);
                case "options":
                    ThrowIfFormat(format, typeName);
                    return new ReportParamOptions(index, name, label, initialValue, description, options);
                default:
                    throw new ArgumentException(string.Format(Resources.InvaidParamType, typeName,
                        "string, datetime, number, bool, options"));
            }
        }

        private static void ThrowIfFormat(string format, string typeName)
        {
            if (!string.IsNullOrEmpty(format))
            {
                throw new ApplicationException(string.Format(Resources.ErrFormatNotAllowed, typeName));
            }
        }

        /// <summary>
        /// Any non-null list is rejected, even the empty one that an empty Options element
        /// produces.
        /// </summary>
        private static void ThrowIfOptions(object options, string typeName)
        {
            if (options != null)
            {
                throw new ApplicationException(string.Format(Resources.ErrOptionsNotAllowed, typeName));
            }
        }
    }
}
