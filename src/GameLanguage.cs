/*
 * Holds localized texts in one static instance loaded from XML: plain texts by id and, for each
 * boss, lines grouped by event. InitFromXML parses the document, replaces any earlier texts and
 * stores the language code in PlayerPrefs. UI targets registered with RegisterName get their text
 * at once and again on each OnChangeLanguage call. Before any XML is loaded, GetText falls back to
 * a few built-in strings chosen by the server's language name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using XControls.Xml;

/// <summary>
/// Game language.
/// </summary>
public class GameLanguage
{
	/// <summary>
	/// One localized text in three forms: the whole text, the part before the &lt;:&gt; marker
	/// (titles) and the part after it (textsWithoutTitles). It can also reveal fullText character
	/// by character over time.
	/// </summary>
	public struct TextBlock
	{
		public GUIContent fullText;
		public GUIContent textsWithoutTitles;
		public GUIContent titles;
		
		/// <summary>
		/// Time.time at StartRuningLine, the start of the reveal.
		/// </summary>
		float time;
		
		static TextBlock empty = new TextBlock ();
		/// <summary>
		/// Fills the shared empty block's three contents with blank GUIContent on first use, so
		/// callers get non-null contents.
		/// </summary>
		public static TextBlock Empty{
			get{
				if(empty.fullText == null)
				{
					empty.fullText = new GUIContent();
					empty.textsWithoutTitles = new GUIContent();
					empty.titles = new GUIContent();
				}
				return empty;
			}
		}
		
		public bool IsStartedRuningLine{
			get; private set;
		}
		
		public string RuningLineText{ 
			get{
				if(fullText == null)
					return string.Empty;
				
				// Reveals one character per 0.05 seconds since StartRuningLine, clamped to the
				// text length; after 0.5 seconds, 10 characters show.
				int shownLength = (int)((Time.time-time)/0.05f);
				shownLength = Mathf.Clamp(shownLength, 0, fullText.text.Length);
				return fullText.text.Substring(0, shownLength);
			}
		}
		
		public void StartRuningLine(){
			time = Time.time;
			IsStartedRuningLine = true;
		}
		
		public void StopRuningLine(){
			IsStartedRuningLine = false;
		}
		
		/// <summary>
		/// Both conversions return fullText, so a TextBlock can be used directly as GUIContent or
		/// string.
		/// </summary>
		public static implicit operator GUIContent(TextBlock lang){
			return lang.fullText;
		}
		
		public static implicit operator string(TextBlock lang){
			return lang.fullText.text;
		}
	}
	
	/// <summary>
	/// One boss event line with its numeric id from the XML.
	/// </summary>
	public struct EventTextBlock
	{
		public int id;
		public string fullText;
		
		static EventTextBlock empty = new EventTextBlock ();
		public static EventTextBlock Empty{
			get{
				return empty;
			}
		}
		
		public static implicit operator string(EventTextBlock lang){
			return lang.fullText;
		}
	}
	
	/// <summary>
	/// A boss's lines grouped by event id; the map is created on the first Init call.
	/// </summary>
	public class BossText
	{
		Dictionary<string, EventTextBlock[]> events;

		public BossText ()
		{

		}	

		public void Init(string event_id, EventTextBlock[] _events)
		{
			if(events == null)
				events = new Dictionary<string, EventTextBlock[]>();
			
			// A repeated event id replaces the earlier lines.
			events[event_id] = _events;
		}
		
		public EventTextBlock GetRandom(string event_id)
		{
			EventTextBlock[] arr = events[event_id];
			// With int bounds, Random.Range excludes the upper bound, so any index from 0 to
			// Length-1 can be picked.
			int rand = UnityEngine.Random.Range(0, arr.Length);
			
			return arr[rand];
		}
		
		public int GetCount()
		{
			return events.Count;
		}
		
		public int GetCount(string event_id)
		{
			return events[event_id].Length;
		}
		
		public EventTextBlock[] GetAll(string event_id)
		{
			return events[event_id];	
		}
		
		public EventTextBlock Get(string event_id, int index)
		{
			return events[event_id][index];
		}
	}



	/// <summary>
	/// Null until the first InitFromXML; IsInit reports this, and GetText uses it to choose the
	/// fallback.
	/// </summary>
	static GameLanguage instance;

	public static bool IsInit{
		get{
			return instance != null;
		}
	}

	Dictionary<string, BossText> bossesText = new Dictionary<string, BossText>();
	Dictionary<string, TextBlock> guiTexts = new Dictionary<string, TextBlock>();
	
	public static string CurrentLang{
		get; private set;
	}
	
	public static Rect CurrentFlagUV{
		get; private set;
	}
	
	private GameLanguage(){}
	
	public static void InitFromXML(string XML)
	{
		XMLParser parser = new XMLParser();
		parser.Load(XML);
		
		Debug.Log("GetLang:\n"+parser.MainNode.ToString(false));

		// A reload keeps the same instance and clears both maps, so texts missing from the new XML
		// disappear.
		if(instance != null)
		{
			instance.bossesText.Clear();
			instance.guiTexts.Clear();
		}
		else{
			instance = new GameLanguage();
		}
		
		GameLanguage.CurrentLang = parser.MainNode.Attributes["lang"].Value;
		
		foreach(XmlParserNode node in parser.MainNode.ChildNodes)
		{
			if(node.Name == "text" && node.Attributes["id"] != null)
			{
				string id = node.Attributes["id"].Value;
				// Each id first gets the raw text in all three forms, which
				// SetComponentsGUIContent then replaces unless it skips that text.
				instance.guiTexts[id] = new TextBlock(){ fullText = new GUIContent(node.InnerText), titles = new GUIContent(node.InnerText), textsWithoutTitles = new GUIContent(node.InnerText)};
				instance.SetComponentsGUIContent(id, node.InnerText);
			}
			else if(node.Name == "bosses")
			{
				foreach(XmlParserNode boss in node.ChildNodes)
				{
					// A boss element's tag name is its key; a repeated boss tag starts a new
					// BossText and drops the earlier events.
					instance.bossesText[boss.Name] = new BossText();
					
					foreach(XmlParserNode _event in boss.ChildNodes)
					{
						if(_event.Name == "event")
						{
							// The array is sized by all child nodes, but only text children fill
							// slots, in order; any remaining slots keep default values.
							EventTextBlock[] texts = new EventTextBlock[_event.ChildNodes.Count];
							int index = 0;
							
							foreach(XmlParserNode text in _event.ChildNodes)
							{
								if(text.Name == "text")
								{
									texts[index ++] = new EventTextBlock(){ id = int.Parse(text.Attributes["id"].Value), fullText = text.InnerText };
								}
							}
							
							instance.bossesText[boss.Name].Init(_event.Attributes["id"].Value, texts);
						}
					}
				}
			}
		}

		PlayerPrefs.SetString ("lang", GameLanguage.CurrentLang);
	}

	/// <summary>
	/// Localized targets per text id; created on the first registration and kept across reloads.
	/// </summary>
	static Dictionary<string, List<Localized>> registeredActions;

	/// <summary>
	/// Registers the name.
	/// </summary>
	/// <returns>The name.</returns>
	/// <param name="text_id">Identifier for server response.</param>
	/// <param name="control">Text.</param>
	public static Localized RegisterName(string text_id, UnityEngine.UI.Text control)
	{
		if(control == null){
			Debug.LogError("control must be not null");
			return null;
		}

		Localized l = new Localized(control);

		RegisterName (text_id, l);

		return l;
	}

	/// <summary>
	/// Registers the name.
	/// </summary>
	/// <param name="text_id">Text identifier.</param>
	/// <param name="action">Action.</param>
	public static void RegisterName(string text_id, Localized action)
	{
		if(action == null){
			Debug.LogError("action must be not null");
			return;
		}
		
		if(registeredActions == null)
			registeredActions = new Dictionary<string, List<Localized>>();
		
		// A target already listed for this id is not added twice, but it still gets its text set
		// below.
		if (!registeredActions.ContainsKey (text_id)) {
			var actions = new List<Localized>();
			actions.Add(action);
			
			registeredActions[text_id] = actions;
		} else if(!registeredActions[text_id].Contains(action)) {
			registeredActions[text_id].Add(action);
		}
		
		// The text is set at once, so a target registered before InitFromXML gets the built-in
		// fallback or an empty text.
		action.SetText ((string)GetText(text_id));
	}

	public static void UnregisterNameAction(Localized action)
	{
		if(registeredActions == null || action == null)
			return;

		// Removes the target from every id's list, dropping null entries on the way.
		foreach(KeyValuePair<string, List<Localized>> kv in registeredActions)
			kv.Value.RemoveAll(val=>val == null || val.Equals(action));
	}

	public static TextBlock GetText(string text_id)
	{
		if (instance == null) {
			// Before InitFromXML only loading, connectionTimeout and error have built-in texts;
			// other ids get a block with empty contents.
			return TryGetHardcodedText(text_id);
		}

		return instance [text_id];
	}

	static TextBlock TryGetHardcodedText(string text_id)
	{
		TextBlock block = new TextBlock() { fullText = new GUIContent(), textsWithoutTitles = new GUIContent(), titles = new GUIContent() };

		// French and Spanish share the English strings; any other language leaves the text empty.
		var lang = ServerSide.GetLangName ();
		switch(text_id)
		{
		case "loading":
			switch(lang)
			{
			case "RU":
				block.fullText.text = "Загрузка...";
				break;
			case "DE":
				block.fullText.text = "Beladung...";
				break;
			case "EN":
			case "FR":
			case "ES":
				block.fullText.text = "Loading...";
				break;
			}
			break;

		case "connectionTimeout":
			switch(lang)
			{
			case "RU":
				block.fullText.text = "Ошибка подключения!\nПроверьте соединение с интернетом.";
				break;
			case "DE":
				block.fullText.text = "Time-out der Verbindung!\nWahrscheinlich Probleme mit dem Internet.";
				break;
			case "EN":
			case "FR":
			case "ES":
				block.fullText.text = "Connection error!\nCheck the internet connection.";
				break;
			}
			break;

		case "error":
			switch(lang)
			{
			case "RU":
				block.fullText.text = "Ошибка";
				break;
			case "DE":
				block.fullText.text = "Fehler";
				break;
			case "EN":
			case "FR":
			case "ES":
				block.fullText.text = "Error";
				break;
			}
			break;
		}

		return block;
	}
	
	TextBlock this[string id]{
		get{
			// Null, empty and unknown ids give the shared empty block.
			if(string.IsNullOrEmpty(id))
				return TextBlock.Empty;
			
			if(!guiTexts.ContainsKey(id))
				return TextBlock.Empty;

			return guiTexts[id];
		}
	}
	
	/// <summary>
	/// Boss lookups index the maps directly, so the boss, the event and the index must all exist.
	/// </summary>
	public string GetBossText(string bossName, string _event, int index){
		return bossesText[bossName].Get(_event, index);
	}
	
	public string GetBossTextRandom(string bossName, string _event){
		return bossesText[bossName].GetRandom(_event);
	}

	/// <summary>
	/// Returns the number of lines for the event.
	/// </summary>
	public int GetBossTextCount(string bossName, string _event){
		return bossesText[bossName].GetCount(_event);
	}
	
	public EventTextBlock[] GetBossTextBlocks(string bossName, string _event){
		return bossesText[bossName].GetAll(_event);
	}

	/// <summary>
	/// Call only after at least one RegisterName, since the registration map is created there; null
	/// targets are dropped before each id's text is pushed.
	/// </summary>
	public static void OnChangeLanguage()
	{
		foreach(KeyValuePair<string, List<Localized>> kv in registeredActions)
		{
			if(kv.Value == null)
				continue;
			
			kv.Value.RemoveAll(val=> val == null);
			
			string text = GameLanguage.GetText(kv.Key);
			
			foreach(Localized action in kv.Value)
			{
				action.SetText(text);
			}
		}
	}

	/// <summary>
	/// Turns literal \n sequences into line breaks, then splits at the first &lt;:&gt; into titles
	/// and body, each trimmed of trailing newlines and spaces. fullText keeps both parts with every
	/// marker removed. For example, 'Title\n&lt;:&gt;Body' gives titles 'Title', body 'Body' and
	/// fullText 'Title\nBody'. Texts without a marker get empty titles and body.
	/// </summary>
	private void SetComponentsGUIContent(string id, string text)
	{
		// Texts that start with //, with a line break, or are empty keep the raw block set in
		// InitFromXML.
		if(text.StartsWith("//") || text.StartsWith("\r") || text.StartsWith("\n") || string.IsNullOrEmpty(text)) return;

		string fullText = text.Replace ("\\n", "\n");

		string textTitles = string.Empty;
		string texts = string.Empty;

		int split = fullText.IndexOf("<:>");

		if (split >= 0) {
			textTitles = fullText.Substring (0, split).TrimEnd (new char[]{ '\n', '\r', ' ' });
			texts = fullText.Substring (split + 3).TrimEnd (new char[]{ '\n', '\r', ' ' });
		}

		guiTexts[id] = new TextBlock(){ fullText = new GUIContent(fullText.Replace("<:>", string.Empty)), titles = new GUIContent(textTitles), textsWithoutTitles = new GUIContent(texts) };
	}
}
