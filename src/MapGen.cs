/*
 * Loads map layouts from XML into a static list sorted by grid column and answers lookups by map
 * id, mission id and neighbouring column. Init tracks the largest column and row numbers seen and
 * appends to the list without clearing it, so calling it twice keeps both sets. Each MapInfo holds
 * its plain elements followed by its missions in MissionID order.
 */
using UnityEngine;
using System.Collections.Generic;
using XControls.Xml;
using System; 

public class MapGen 
{
	private static List<MapInfo> maps_struct = new List<MapInfo>();
	public static int CountColums{get;private set;}
	public static int CountRows {get;private set;}

	public static void Init( string xml ) {
		var parser = new XMLParser(xml);
		foreach(XmlParserNode node in parser.MainNode){
			MapInfo map = new MapInfo(node); 
			CountColums = Mathf.Max(CountColums,map.ColumnNum);
			CountRows = Mathf.Max(CountRows,map.RowNum);
			maps_struct.Add(map);
		}
		// Sorting by column lets GetMapNextID and GetMapPrevID take the nearest neighbour with
		// Find and FindLast; List.Sort is not stable, so maps sharing a column may swap.
		maps_struct.Sort(delegate(MapInfo a, MapInfo b) {
			return a.ColumnNum.CompareTo(b.ColumnNum);
		});
	}

	public static MapInfo[] GetMaps( int mapID ) {
		return maps_struct.FindAll(val => val.MapID == mapID).ToArray();
	}

	public static MapInfo GetMap( int mapID,int missionID) {
		if(maps_struct.Exists(val => val.MapID == mapID)) {
			// Prefers the map with this MapID that holds the mission, and failing that the map
			// with the highest column among those with the MapID. An unknown MapID gives the last
			// map overall, or null for an empty list.
			var map =  maps_struct.Find(val => val.MapID == mapID && Array.Exists(val.Elements,el => el.IsMission && (el as MissionInfo).MissionID == missionID));
			if(map == null || map.Elements == null || map.Elements.Length == 0) {
				var list = maps_struct.FindAll(val => val.MapID == mapID);
				if(list.Count > 0)  {
					list.Sort(delegate(MapInfo a, MapInfo b) {
						return a.ColumnNum.CompareTo(b.ColumnNum);
					});
					map = list[list.Count - 1];
				}
			}
			return map;
		}
		return (maps_struct.Count > 0)?maps_struct[maps_struct.Count-1]:null;
	}

	public static bool GetMapNextID( int curentColumnNum, out MapInfo map ) {
		int nextColumnNum = curentColumnNum + 1; 
		// With current column 3, this returns the first map at column 4 or beyond, say column 6.
		// The result is true only when that map has elements, and map may be set even when the
		// result is false.
		map = maps_struct.Find(val => val.ColumnNum >= nextColumnNum);
		
		return  map != null && map.Elements != null && map.Elements.Length > 0;
	}
	public static bool GetMapPrevID( int curentColumnNum, out MapInfo map ) {
		int prevColumnNum = curentColumnNum - 1; 
		map = maps_struct.FindLast(val => val.ColumnNum <= prevColumnNum);
		return  map != null && map.Elements != null && map.Elements.Length > 0;
	}
	public static MapInfo GetFirst() {
		if(maps_struct.Count == 0) return null;
		return maps_struct[0];
	}
	public static int GetIndex(MapInfo map) {
		// Maps are identified by column and MapID together; the result is -1 when none matches.
		return maps_struct.FindIndex(val => val.ColumnNum == map.ColumnNum && val.MapID == map.MapID);
	}

	public class MapInfo 
	{
		public MapInfo (XmlParserNode node) { 
			MapID = node.GetValue<int>("id");
			MapImageID = node.GetValue("imageId");
			RowNum = node.GetValue<int>("gridRow");
			ColumnNum = node.GetValue<int>("gridColumn");
			ContractID = node.GetValue<int>("ContractID");
			// Sized to all children; the slots of untyped children are dropped at the end.
			Elements = new MapElement[node.ChildNodes.Count];
			int elementCount = 0;
			List<MissionInfo> missions = new List<MissionInfo>();
			foreach(XmlParserNode childNode in node) {
				string type = childNode.GetValue("type");
				if(type == "element") {
					Elements[elementCount ++] = new MapElement(childNode);
				} else if(type == "mission") {
					missions.Add(new MissionInfo(childNode));
				}
			}
			missions.Sort(delegate(MissionInfo a, MissionInfo b) {
				return a.MissionID.CompareTo(b.MissionID);
			});
			for(int i = elementCount;i < elementCount + missions.Count;i ++) {
				Elements[i] = missions[i - elementCount];
			}
			Elements = Array.FindAll(Elements, el => el != null);
		}
		public MapElement[] Elements{get;private set;} 
		public int MapID {get;private set;}
		public string MapImageID{get;private set;}
		public int RowNum {get; private set;}
		public int ColumnNum {get;private set;}
		public int ContractID{get;private set;}

		public void SortElements() {
			// Plain elements sort before missions (false before true); Array.Sort is not stable,
			// so order within each group may change.
			Array.Sort(Elements,delegate(MapElement a, MapElement b) {
				return a.IsMission.CompareTo(b.IsMission);
			});
		}
	}

	public class MapElement 
	{
		public MapElement(XmlParserNode node) {
			// coord and size are "x;y" text, so "10.5;20" gives (10.5, 20); float.Parse uses the
			// current culture, and both parts are required.
			string text = node["coord"].InnerText;
			string[] coordinates = text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			this.coord = new Vector2(float.Parse(coordinates[0]),float.Parse(coordinates[1]));

			text = node["size"].InnerText;
			coordinates = text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			this.iconSize = new Vector2(float.Parse(coordinates[0]),float.Parse(coordinates[1]));

			iconID = node.GetInnerTextValue("iconId"); 

		}
		public Vector2 coord;
		public string iconID;
		public Vector2 iconSize;
		public bool IsMission {
			get {
				return this is MissionInfo;
			}
		}
	}
	public class MissionInfo : MapElement {
		public MissionInfo(XmlParserNode node) : base(node) {
			MissionID = node.GetValue<int>("id");
			OrderNum = node.GetValue<int>("order");
		}
		public int MissionID;
		public int OrderNum;
	}
}
