/*
 * Reads one embedded XML catalog of distributions and answers the picker's questions about it:
 * which groups exist, which subgroups a group holds, and which distributions a subgroup lists. The
 * catalog's raw text sits in one static string, chosen by the Grouping setting. Each query parses
 * that string again from the start with a forward-only XmlTextReader, collects matches into an
 * ArrayList, sorts them by Order and returns an array. Callers usually go from Groups to SubGroups
 * to Distributions, passing names taken from the results of the earlier call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using RiskSolver.RSE;
using RiskSolver.Utils;

namespace RiskSolver.Distributions
{
    /// <summary>
    /// All state is static. Every query reads the same catalog string, so each caller sees the
    /// catalog picked by the latest Grouping change.
    /// </summary>
    internal class DistUI
    {
        ////////////////////////////////////////////////////
        //DistUI handles parsing distributions xml resources
        //
        ////////////////////////////////////////////////////

        private const string GROUP_TAG = "Group";
        /// <summary>
        /// These are compared with reader.Name, which is the qualified name, so a match must be
        /// exact and case-sensitive.
        /// </summary>
        private const string SUBGROUP_TAG = "SubGroup";
        private const string DIST_TAG = "Distribution";
        private const string IMAGE_TAG = "Image";
        private const string DESCR_TAG = "Description";
        private const string NAME_ATTR = "Name";
        private const string KEY_ATTR = "Key";
        private const string ORDER_ATTR = "Order";
        private const string ENUM_ATTR = "Enum";
        private const string IMAGE_ATTR = "Image";
        private const string DESCR_ATTR = "Description";
        private const string TAG_ATTR = "Tag";
        private const string ACTIONTAG_ATTR = "ActionTag";
        /// <summary>
        /// Attributes are read only on certain elements. Image and Description attributes apply to
        /// Group elements, and Distribution elements take those values from child elements instead.
        /// RowSize and Tag apply to SubGroup, and ActionTag and Enum apply to Distribution.
        /// </summary>
        private const string ROWSIZE_ATTR = "RowSize";

        /// <summary>Xml grouping specifier</summary>
        private static DistGrouping currentGrouping = DistGrouping.ByUsage;

        /// <summary>Loaded Xml document</summary>
        private static string xmlRes;

        /// <summary>
        /// The private constructor keeps the class from being instantiated, so every member is
        /// reached through the type.
        /// </summary>
        private DistUI()
        {
        }

        /// <summary>
        /// Stores the catalog's full XML text rather than a parsed document. Any grouping without
        /// its own case, ByUsage included, falls to the usage catalog.
        /// </summary>
        private static void LoadXml(DistGrouping dg)
        {
            switch (dg)
            {
                case DistGrouping.ByUsage:
                default:
                    xmlRes = Global.ResourceLocator.StringResource("XML","RiskSolver.Distributions.DistributionGroupsByUsage.xml");
                    break;
                case DistGrouping.ByType:
                    xmlRes = Global.ResourceLocator.StringResource("XML","RiskSolver.Distributions.DistributionGroupsByType.xml");
                    break;
                case DistGrouping.ByTypeCustom:
                    xmlRes = Global.ResourceLocator.StringResource("XML","RiskSolver.Distributions.DistributionGroupsByTypeCustom.xml");
                    break;

                case DistGrouping.ByTypeCustom2:
                    xmlRes = Global.ResourceLocator.StringResource("XML","RiskSolver.Distributions.DistributionGroupsByTypeCustom2.xml");
                    break;

            }

        }

        /// <summary> DistUI static constructor loads the distributions xml</summary>
        static DistUI()
        {
            // Field initializers run before this body, so the first load always takes the usage
            // catalog until Grouping is set.
            LoadXml(currentGrouping);
        }

        /// <summary>
        /// Matches Group elements at any depth, not only the top level. Attributes that are missing
        /// leave the DistGroup defaults, and unknown attributes are ignored.
        /// </summary>
        public static DistGroup[] Groups()
        {
            DistGroup[] groups;
            System.Collections.ArrayList list = new System.Collections.ArrayList();

            var reader = new XmlTextReader(new System.IO.StringReader(xmlRes));
            while (reader.Read())
                if (reader.NodeType == XmlNodeType.Element)
                    if (reader.Name == GROUP_TAG)
                    {
                        DistGroup g = new DistGroup();
                        // MoveToAttribute puts the reader on the attribute, so reader.Name and
                        // reader.Value refer to it inside this loop. The next Read carries on past
                        // the element as usual.
                        for (int i = 0, n = reader.AttributeCount; i < n; i++)
                        {
                            reader.MoveToAttribute(i);
                            switch (reader.Name)
                            {
                                case NAME_ATTR: g.Name = reader.Value; break;
                                case KEY_ATTR: g.Key = reader.Value; break;
                                case ORDER_ATTR: g.Order = StringEx.TryParseInt(reader.Value, 0); break;
                                case IMAGE_ATTR: g.ImageResource = reader.Value; break;
                                case DESCR_ATTR: g.DescrResource = reader.Value; break;
                            }
                        }
                        list.Add(g);
                    }
            groups = new DistGroup[list.Count];
            // ArrayList.Sort is not stable, so two groups that both have Order 3 may come out in
            // either order relative to the document.
            list.Sort(new GroupComparer());
            list.CopyTo(groups);
            return groups;
        }

        /// <summary>
        /// Gathers the SubGroup elements between the start tag of the Group whose Name equals
        /// groupName and that Group's end tag. A name that matches no group yields an empty array.
        /// </summary>
        public static DistSubGroup[] SubGroups(string groupName)
        {
            DistSubGroup[] subGroups;
            System.Collections.ArrayList list = new System.Collections.ArrayList();

            var reader = new XmlTextReader(new System.IO.StringReader(xmlRes));
            bool inGroup = false;
            int groupDepth = -1;
            while (reader.Read())
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == GROUP_TAG)
                        {
                            for (int i = 0, n = reader.AttributeCount; i < n; i++)
                            {
                                reader.MoveToAttribute(i);
                                if (reader.Name == NAME_ATTR)
                                {
                                    // Every named Group resets the flag, so the subgroups of a
                                    // following non-matching group are skipped.
                                    inGroup = reader.Value == groupName;
                                    // While the reader sits on an attribute, Depth is the
                                    // element's depth plus one. Subtracting 1 therefore gives the
                                    // Group's own depth, which its end tag will report. For
                                    // example, a Group at depth 1 has attributes at depth 2,
                                    // giving groupDepth 1.
                                    groupDepth = reader.Depth - 1;
                                    break;
                                }
                            }
                        }
                        else if (reader.Name == SUBGROUP_TAG)
                        {
                            if (inGroup)
                            {
                                DistSubGroup dsg = new DistSubGroup();
                                // When RowSize is absent, 5 is kept. A RowSize that fails to parse
                                // gives 0, because int.TryParse writes 0 to its out argument on
                                // failure.
                                dsg.RowSize = 5; // default
                                for (int i = 0, n = reader.AttributeCount; i < n; i++)
                                {
                                    reader.MoveToAttribute(i);
                                    if (reader.Name == NAME_ATTR)
                                    {
                                        dsg.Name = reader.Value;
                                    }
                                    else if (reader.Name == KEY_ATTR)
                                    {
                                        dsg.Key = reader.Value;
                                    }
                                    else if (reader.Name == ORDER_ATTR)
                                    {
                                        dsg.Order = StringEx.TryParseInt(reader.Value, 0);
                                    }
                                    else if (reader.Name == TAG_ATTR)
                                    {
                                        dsg.Tag = reader.Value;
                                    }
                                    else if (reader.Name == ROWSIZE_ATTR)
                                    {
                                        int.TryParse(reader.Value, out dsg.RowSize);
                                    }
                                }
                                list.Add(dsg);
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (inGroup)
                        {
                            // End tags of nested elements are deeper than groupDepth, so only the
                            // matching Group's own end tag stops the scan. Later Groups with the
                            // same name are never read, so the first match wins.
                            if (reader.Depth == groupDepth)
                            {
                                goto ExitSubGroups;
                            }
                        }
                        break;
                }
ExitSubGroups:
            subGroups = new DistSubGroup[list.Count];
            list.Sort(new SubGroupComparer());
            list.CopyTo(subGroups);
            return subGroups;
        }

        /// <summary>
        /// Filters the sorted SubGroups(groupName) result and keeps its order. Untagged subgroups
        /// always pass, and tagged ones pass only on exact equality with tag, so a null tag keeps
        /// only untagged subgroups.
        /// </summary>
        public static DistSubGroup[] SubGroups(string groupName, string tag)
        {
            var subGroupList = SubGroups(groupName);
            var newList = new List<DistSubGroup>();
            for (int i = 0; i < subGroupList.Length; i++)
            {
                if (subGroupList[i].Tag == null || subGroupList[i].Tag == tag)
                    newList.Add(subGroupList[i]);
            }
            subGroupList = new DistSubGroup[newList.Count];
            newList.CopyTo(subGroupList);
            return subGroupList;
        }


        /// <summary>
        /// Locates the named SubGroup inside the named Group. It builds one DistDescription per
        /// Distribution element there, filling the display name and description from the
        /// distribution type, and stops at that SubGroup's end tag.
        /// </summary>
        public static DistDescription[] Distributions(string groupName, string subGroupName)
        {
            DistDescription[] dists;
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            bool inGroup = false;
            bool inSubGroup = false;
            bool inDist = false;
            int subGroupDepth = -1;

            // This first instance is never added. dd is replaced at each Distribution start, and
            // list.Add runs only while inDist is true.
            DistDescription dd = new DistDescription();
            // A single DistributionProperty is reused, pointed at each distribution in turn
            // through DistType.
            DistributionProperty distProp = new DistributionProperty();

            var reader = new XmlTextReader(new StringReader(xmlRes));
            while (reader.Read())
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == GROUP_TAG)
                        {
                            for (int i = 0, n = reader.AttributeCount; i < n; i++)
                            {
                                reader.MoveToAttribute(i);
                                if (reader.Name == NAME_ATTR)
                                {
                                    inGroup = reader.Value == groupName;
                                    break;
                                }
                            }
                        }
                        else if (reader.Name == SUBGROUP_TAG)
                        {
                            if (inGroup)
                            {
                                for (int i = 0, n = reader.AttributeCount; i < n; i++)
                                {
                                    reader.MoveToAttribute(i);
                                    if (reader.Name == NAME_ATTR)
                                    {
                                        inSubGroup = reader.Value == subGroupName;
                                        // The same attribute-depth adjustment as in SubGroups
                                        // gives the SubGroup element's own depth.
                                        subGroupDepth = reader.Depth - 1;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (reader.Name == DIST_TAG)
                        {
                            // The non-short-circuit & yields the same result as && here.
                            if (inGroup & inSubGroup)
                            {
                                dd = new DistDescription();
                                inDist = true;

                                for (int i = 0, n = reader.AttributeCount; i < n; i++)
                                {
                                    reader.MoveToAttribute(i);
                                    if (reader.Name == NAME_ATTR)
                                    {
                                        dd.Name = reader.Value;
                                    }
                                    else if (reader.Name == ENUM_ATTR)
                                    {
                                        // The parsed number is cast straight to Distribution_Type
                                        // with no range check.
                                        dd.Type = (Distribution_Type)StringEx.TryParseInt(reader.Value, 0);
                                    }
                                    else if (reader.Name == ORDER_ATTR)
                                    {
                                        dd.Order = StringEx.TryParseInt(reader.Value, 0);
                                    }
                                    else if (reader.Name == ACTIONTAG_ATTR)
                                    {
                                        dd.ActionTag = reader.Value;
                                    }
                                }
                                dd.Enabled = true;
                                // A Discrete_UserDefined entry keeps its Name attribute, gets no
                                // Description and stays enabled.
                                if (dd.Type != Distribution_Type.Discrete_UserDefined)
                                {
                                    try
                                    {
                                        // Sip, Slurp and Resample get fixed names and text here
                                        // rather than a lookup through DistributionProperty.
                                        if (dd.Type == Distribution_Type.Sip)
                                        {
                                            dd.Name = "Sip";
                                            dd.Description = "PsiSip returns trial data for a random variable from a table of sample data, called a Stochastic Information Packet (SIP).";
                                        }
                                        else if (dd.Type == Distribution_Type.Slurp)
                                        {
                                            dd.Name = "Slurp";
                                            dd.Description = "PsiSlurp returns trial data for a random variable from a table of correlated sample data, called a Stochastic Library Unit, Relationships Preserved (SLURP).";
                                        }
                                        else if (dd.Type == Distribution_Type.Resample)
                                        {
                                            dd.Name = "Resample";
                                            dd.Description = "PsiResample returns trial data for a random variable by sampling from a table of sample data.";
                                        }
                                        else
                                        {
                                            distProp.DistType = dd.Type;
                                            // Substring(3) drops the first three characters of the
                                            // function name. A shorter name throws and, like any
                                            // exception from the property lookups, lands in the
                                            // catch, which leaves the entry disabled though it is
                                            // still listed.
                                            dd.Name = distProp.FcnName.Substring(3);
                                            dd.Description = distProp.DistDesc;
                                        }
                                    }
                                    catch
                                    {
                                        // some of the distributions listed (eg discrete, cumulative)
                                        // don't show up in the create dist dialog
                                        dd.Enabled = false;
                                    }
                                }
                            }
                        }
                        else if (reader.Name == IMAGE_TAG)
                        {
                            // ReadString leaves the reader on the child's end tag, and the loop's
                            // next Read steps past it. So the EndElement case never sees Image or
                            // Description closing, and inDist stays true until the Distribution's
                            // own end tag.
                            if (inDist) dd.ImageResource = reader.ReadString();
                        }
                        else if (reader.Name == DESCR_TAG)
                        {
                            if (inDist) dd.DescrResource = reader.ReadString();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (inDist)
                        {
                            // The end tag reached while inDist is true completes the current
                            // entry, and disabled entries are added as well.
                            list.Add(dd);
                            inDist = false;
                        }
                        else if (inGroup & inSubGroup)
                        {
                            // The SubGroup's end tag has depth subGroupDepth and ends the scan, so
                            // a later SubGroup with the same name in that group is ignored.
                            if (reader.Depth == subGroupDepth)
                            {
                                goto ExitDistributions;
                            }
                        }
                        break;
                }
ExitDistributions:
            dists = new DistDescription[list.Count];
            // Sorted by Order with the same unstable sort as the other queries.
            list.Sort(new DistDescrComparer());
            list.CopyTo(dists);
            return dists;
        }

        ////////////////////////////////////////////////////////////
        /// public properties  
        ///////////////////////////////////////////////////////////

        public static DistGrouping Grouping
        {
            get { return currentGrouping; }
            set
            {
                // The catalog is reloaded only when the value changes. LoadXml runs before the
                // field update, so if loading throws, currentGrouping keeps its old value.
                if (currentGrouping != value)
                {
                    LoadXml(value);
                    currentGrouping = value;
                }
            }
        }

        ////////////////////////////////////////////////////
        //Helper Classes
        ////////////////////////////////////////////////////
        private class GroupComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Sorts ascending by Order and returns 0 for equal values. Explicit comparisons rather
            /// than subtraction avoid int overflow on extreme Order values. The casts throw if the
            /// list holds another type.
            /// </summary>
            public int Compare(object x, object y)
            {
                DistGroup grpx = (DistGroup)x;
                DistGroup grpy = (DistGroup)y;
                if (grpx.Order < grpy.Order) return -1;
                if (grpx.Order > grpy.Order) return 1;
                return 0;
            }
        }
        private class SubGroupComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Same ascending Order rule, applied to subgroups.
            /// </summary>
            public int Compare(object x, object y)
            {
                DistSubGroup subgrpx = (DistSubGroup)x;
                DistSubGroup subgrpy = (DistSubGroup)y;
                if (subgrpx.Order < subgrpy.Order) return -1;
                if (subgrpx.Order > subgrpy.Order) return 1;
                return 0;
            }
        }
        private class DistDescrComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Same ascending Order rule, applied to distribution entries.
            /// </summary>
            public int Compare(object x, object y)
            {
                DistDescription distx = (DistDescription)x;
                DistDescription disty = (DistDescription)y;
                if (distx.Order < disty.Order) return -1;
                if (distx.Order > disty.Order) return 1;
                return 0;
            }
        }
    }
}
