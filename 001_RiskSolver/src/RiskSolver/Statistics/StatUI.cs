/*
 * Reads the statistics catalogue, an XML string loaded once when the class is first used, and
 * answers three queries: which groups exist, which subgroups a named group has, and which
 * statistics a named group and subgroup hold. Each query streams the whole text again with a fresh
 * reader and tracks its position with flags and element depths. Each returns an array sorted by
 * the Order attribute, where a missing or non-integer order counts as 0.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml;
using System.IO;
using RiskSolver.Utils;
using RiskSolver.RSE;

namespace RiskSolver.Statistics
{
	/// <summary>
	/// Summary description for UI.
	/// </summary>
	internal class StatUI
	{
		private const string GROUP_TAG		= "Group";
		private const string SUBGROUP_TAG	= "SubGroup";
		private const string FUNC_TAG		= "Statistic";
		private const string IMAGE_TAG		= "Image";
		private const string DESCR_TAG		= "Description";
		private const string NAME_ATTR		= "Name";
		private const string KEY_ATTR		= "Key";
		private const string ORDER_ATTR		= "Order";
		private const string FUNC_ATTR		= "Function";
		private const string ENUM_ATTR		= "Enum";
		private const string IMAGE_ATTR		= "Image";
		private const string DESCR_ATTR		= "Description";

		private static string xmlRes;
		private StatUI() {}
		private static void LoadXml(){
		   xmlRes = Global.ResourceLocator.StringResource("XML", "RiskSolver.Statistics.StatisticsGroups.xml");
		}
		/// <summary>
		/// Runs before any member is used; if the resource cannot be loaded, the first use of the
		/// type throws a TypeInitializationException.
		/// </summary>
		static StatUI() {
			LoadXml();
		}

		public static StatGroup[] Groups(){
			ArrayList groups = new ArrayList();
			XmlTextReader xmlReader = new XmlTextReader(new StringReader(xmlRes));

			while(xmlReader.Read()){
				if(xmlReader.NodeType == XmlNodeType.Element){
					// Every Group element in the text is collected, at any depth, and unknown
					// attributes are ignored.
					if(xmlReader.Name == GROUP_TAG){
						StatGroup r = new StatGroup();
						int attr = xmlReader.AttributeCount;
						for(int i=0;i<attr;i++){
							xmlReader.MoveToAttribute(i);
							switch(xmlReader.Name){
							case NAME_ATTR:
								r.Name = xmlReader.Value;
								break;
							case KEY_ATTR:
								r.Key = xmlReader.Value;
								break;
							case ORDER_ATTR:
								r.Order = StringEx.TryParseInt(xmlReader.Value, 0);
								break;
							case IMAGE_ATTR:
								r.ImageResource= xmlReader.Value;
								break;
							case DESCR_ATTR:
								r.DescrResource= xmlReader.Value;
								break;
							}
						}
							groups.Add(r);
					}
				}
			}
			StatGroup[] sr = new StatGroup[groups.Count];
			// ArrayList sorting is not stable, so entries with equal Order may come back in any
			// order.
			groups.Sort(new GroupComparer());
			groups.CopyTo(sr);
			return sr;
		}
		public static StatSubGroup[] SubGroups(string groupName){
			ArrayList groups = new ArrayList();
			XmlTextReader xmlReader = new XmlTextReader(new StringReader(xmlRes));

			bool FoundGroup=false;
			int	NodeDepth=-1;
			while(xmlReader.Read()){
				if(xmlReader.NodeType == XmlNodeType.Element){
					if(xmlReader.Name == GROUP_TAG){
						int attr = xmlReader.AttributeCount;
						for(int i=0;i<attr;i++){
							xmlReader.MoveToAttribute(i);
							if(xmlReader.Name == NAME_ATTR){
								// Each Group's Name resets the flag, so subgroups are collected
								// only while inside the named group.
								FoundGroup = xmlReader.Value == groupName;
								// An attribute sits one level below its element, so this gives the
								// Group element's own depth, which its end tag shares.
								NodeDepth=xmlReader.Depth-1;
								break;	// Knock out of attribute loop
							}
						}
					}else if(xmlReader.Name == SUBGROUP_TAG){
						if(FoundGroup){
							StatSubGroup r = new StatSubGroup();
							int attr = xmlReader.AttributeCount;
							for(int i=0;i<attr;i++){
								xmlReader.MoveToAttribute(i);
								if(xmlReader.Name == NAME_ATTR){
									r.Name = xmlReader.Value;
								}else if(xmlReader.Name == KEY_ATTR){
									r.Key = xmlReader.Value;
								}else if(xmlReader.Name == ORDER_ATTR){
									r.Order = StringEx.TryParseInt(xmlReader.Value, 0);
								}
							}
							groups.Add(r);
						}
					}
				}else if(xmlReader.NodeType == XmlNodeType.EndElement){
					// Stops at the named group's end tag, so subgroups of later groups are never
					// read.
					if(FoundGroup==true && xmlReader.Depth==NodeDepth){						
						break;
					}
				}
			}
			StatSubGroup[] ssg = new StatSubGroup[groups.Count];
			groups.Sort(new SubGroupComparer());
			groups.CopyTo(ssg);
			return ssg;
		}
		public static StatDescription[] Statistics(string groupName, string subGroupName){
			ArrayList Descriptions = new ArrayList();
			XmlTextReader xmlReader = new XmlTextReader(new StringReader(xmlRes));
			bool FoundGroup=false;
			bool FoundSubGroup=false;
			bool FoundFunc=false;
			int SubGroupNodeDepth=-1;
			StatDescription r = new StatDescription();	// INIT for C# 4+
			StatisticsProperty SP = new StatisticsProperty();
			while(xmlReader.Read()){
				if(xmlReader.NodeType == XmlNodeType.Element){
					if(xmlReader.Name == GROUP_TAG){
						int attr = xmlReader.AttributeCount;
						for(int i=0;i<attr;i++){
							xmlReader.MoveToAttribute(i);
							if(xmlReader.Name == NAME_ATTR){
								FoundGroup = xmlReader.Value == groupName;
								break;	// Knock out of attribute loop
							}
						}
					}else if(xmlReader.Name == SUBGROUP_TAG){
						// The subgroup depth is recorded the same way as the group depth in
						// SubGroups, so the scan can stop at that subgroup's end tag.
						if(FoundGroup){
							int attr = xmlReader.AttributeCount;
							for(int i=0;i<attr;i++){
								xmlReader.MoveToAttribute(i);
								if(xmlReader.Name == NAME_ATTR){
									FoundSubGroup = xmlReader.Value == subGroupName;
									SubGroupNodeDepth=xmlReader.Depth-1;
									break;	// Knock out of attribute loop
								}
							}
						}						
					}else if(xmlReader.Name == FUNC_TAG){
						// Each Statistic inside the wanted subgroup starts a new description, and
						// FoundFunc marks it open so its Image and Description children attach to
						// it.
						if(FoundGroup && FoundSubGroup){
							r = new StatDescription();
							FoundFunc = true;
							int attr = xmlReader.AttributeCount;
							for(int i=0;i<attr;i++){
								xmlReader.MoveToAttribute(i);
								if(xmlReader.Name == NAME_ATTR){
									r.Name = xmlReader.Value;
								}if(xmlReader.Name == FUNC_ATTR){
									r.Function = xmlReader.Value;
								}else if(xmlReader.Name == ENUM_ATTR){
									r.Type = (Statistics_Type)StringEx.TryParseInt(xmlReader.Value, 0);
								}else if(xmlReader.Name == ORDER_ATTR){
									r.Order = StringEx.TryParseInt(xmlReader.Value, 0);
								}
							}
							// A known type takes its display name and description from SP, keeping
							// the XML name when SP's name is empty. If that lookup throws, the
							// entry is still kept but disabled. Unknown types skip the lookup.
							if(r.Type != Statistics_Type.Unknown){
								try{
									SP.StatType = r.Type;
									r.Name = ((SP.StatName != "") ? SP.StatName : r.Name);
									r.Description = SP.StatDesc;
									r.Enabled = true;
								}catch{
                                        r.Enabled = false;
								}
							}
						}
					}else if(xmlReader.Name == IMAGE_TAG){
						if(FoundFunc){
							r.ImageResource = xmlReader.ReadString();
						}
					}else if(xmlReader.Name == DESCR_TAG){
						if(FoundFunc){
							r.DescrResource = xmlReader.ReadString();
						}
					}
				}else if(xmlReader.NodeType == XmlNodeType.EndElement){
					// The first end tag met while a statistic is open adds it once and clears the
					// flag; only a later end tag at the subgroup's depth stops the scan.
					if(FoundFunc){
						Descriptions.Add(r);
						FoundFunc = false;
					}else if(FoundGroup && FoundSubGroup && xmlReader.Depth == SubGroupNodeDepth){
						//done with this subgroup, return now
						break;
					}
				}
			}
			StatDescription[] sd = new StatDescription[Descriptions.Count];
			Descriptions.Sort(new StatDescrComparer());
			Descriptions.CopyTo(sd);
			return sd;
		}

		#region Comparers used to sort by Order attribute

			/// <summary>
			/// Sorts by Order ascending, as do the other two comparers for their types; a value of
			/// any other type throws on the cast.
			/// </summary>
			private class GroupComparer: IComparer
			{
				public int Compare(Object x, Object y)
				{
					StatGroup xG = (StatGroup)x;
					StatGroup yG = (StatGroup)y;

					if(xG.Order<yG.Order){
						return -1;
					}else if(xG.Order>yG.Order){
						return 1;
					}else{
						return 0;
					}
				}
			}

			private class SubGroupComparer: IComparer
			{
				public int Compare(Object x, Object y)
				{
					StatSubGroup xSG = (StatSubGroup)x;
					StatSubGroup ySG = (StatSubGroup)y;

					if(xSG.Order<ySG.Order){
						return -1;
					}else if(xSG.Order>ySG.Order){
						return 1;
					}else{
						return 0;
					}
				}
			}

			private class StatDescrComparer: IComparer
			{
				public int Compare(Object x, Object y)
				{
					StatDescription xS = (StatDescription)x;
					StatDescription yS = (StatDescription)y;

					if(xS.Order < yS.Order){
						return -1;
					}else if(xS.Order > yS.Order){
						return 1;
					}else{
						return 0;
					}
				}
			}
			#endregion
	}
}
