/*
 * Holds the state of one message window: queued text lines, face graphic, background and position,
 * choice and number-input settings, and callbacks raised when the message or a choice ends.
 * add_texts resolves its argument through Globals.event_dictionary and expands escape codes into
 * control characters with ReplaceCodes. It also turns item codes and "has been found!" lines into
 * a header line plus an icon-framed name, and unless position is 4 it wraps lines with
 * Fit_text_to_width before queuing them. MeasureLine drives that wrapping by measuring with
 * Globals.Fonts[0] while skipping control characters. binary_write and binary_read must keep the
 * same field order; texts and both callbacks are not saved.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using ProjectOne;
namespace ProjectOne
{
	//============================================================================
	// ■ Game_Message
	//
	// 处理消息显示的对象.
	//============================================================================
	
	public class Game_Message
	{
		//--------------------------------------------------------------------------
		// ● 常量
		//-------------------------------------------------------------------------
		const RegexOptions regexMode = RegexOptions.Compiled;
		//-------------------------------------------------------------------------
		// ● 变量
		//-------------------------------------------------------------------------
		public List<String> texts;
		/// <summary>
		/// A pending face; update copies it into face_name/face_index and empties it, and add_texts
		/// reads it to pick the wrap width, so add_texts must run before update for the face to
		/// narrow the text.
		/// </summary>
		public String next_face_name = "";
		public int next_face_index;
		public String face_name = "";
		public int face_index;
		public int background;
		public int position;
		public event MyDelegate main_proc;
		public int choice_start;
		public int choice_max;
		public int choice_cancel_type;
		public event MyIntDelegate choice_proc;
		public int num_input_variable_id;
		public int num_input_digits_max;
		public bool visible;
		/// <summary>
		/// Each pattern matches a backslash, a letter and a bracketed number, capturing the digits
		/// in group 1, e.g. \V[12] gives "12".
		/// </summary>
		public static Regex regex_var = new Regex(@"\\V\[([0-9]+)\]", RegexOptions.Compiled);
		public static Regex regex_act = new Regex(@"\\N\[([0-9]+)\]", RegexOptions.Compiled);
		public static Regex regex_col = new Regex(@"\\C\[([0-9]+)\]", RegexOptions.Compiled);
		public static Regex regex_ico = new Regex(@"\\I\[([0-9]+)\]", RegexOptions.Compiled);
		private static Regex regex_gold = new Regex(@"\\G", RegexOptions.Compiled);
		private static Regex regex_now = new Regex(@"\\\^", RegexOptions.Compiled);
		private static Regex regex_nline = new Regex(@"\0", RegexOptions.Compiled);
		public bool can_close = true;
		private static Regex code_matcher = new Regex(@"[a-zA-Z][a-zA-Z]_([0-9]+)");
		/// <summary>
		/// Matches either a {…} group or a run of characters other than space and '$' ending in a
		/// space or end of text; a brace group therefore stays one unbreakable unit when wrapping.
		/// </summary>
		private static Regex _word_matcher = new Regex(@"(\{[^\}]+\}|[^\ $]+(\ |$))");
		private static Regex _word_matcher_cn = new Regex(@".");
		/// <summary>
		/// Lines per page, used by new_page to pad the queue.
		/// </summary>
		public static int MAX_LINE = 4;
		private static Regex match = new Regex(@"\\.(\[[0-9]+\])?");
		public bool reverse_face;

		//--------------------------------------------------------------------------
		// ● 初始化
		//--------------------------------------------------------------------------
		public Game_Message()
		{
			// Clear leaves visible, next_face_*, reverse_face and can_close alone, so the
			// constructor sets visible itself.
			Clear();
			visible = false;
		}

		public void Clear()
		{
			texts = new List<String>();
			face_name = "";
			face_index = 0;
			background = 0;
			position = 2;
			main_proc = null;
			choice_start = 99;
			choice_max = 0;
			choice_cancel_type = 0;
			choice_proc = null;
			num_input_variable_id = 0;
			num_input_digits_max = 0;
		}
		
		/// <summary>
		/// True while any line is still queued.
		/// </summary>
		public bool busy { get { return texts.Count > 0; }}
		public void update()
		{
			if(next_face_name != ""){
				face_name = next_face_name;
				face_index = next_face_index;
				next_face_name = "";
			}
		}
		
		public void new_page()
		{
			// Pads to the next page boundary: with MAX_LINE 4, five queued lines get three blanks
			// to make eight; zero or four lines are left as they are.
			while(texts.Count % MAX_LINE > 0)
			{
				texts.Add("");
			}
		}
		
		internal void fireMainProc()
		{
			if(main_proc != null)
			{
				main_proc();
			}
		}
		
		internal void fireChoiceProc(int n)
		{
			if(choice_proc != null)
			{
				choice_proc(n);
			}
		}
		
		//--------------------------------------------------------------------------
		// ● 序列化写入
		//--------------------------------------------------------------------------
		internal void binary_write(BinaryWriter bw)
		{
			// Field order here must match binary_read exactly, or every later value is read at the
			// wrong offset.
			bw.Write(next_face_name);
			bw.Write(next_face_index);
			bw.Write(face_name);
			bw.Write(face_index);
			bw.Write(background);
			bw.Write(position);
			
			bw.Write(choice_start);
			bw.Write(choice_max);
			bw.Write(choice_cancel_type);
			
			bw.Write(num_input_variable_id);
			bw.Write(num_input_digits_max);
			
			bw.Write(visible);
			bw.Write(reverse_face);
			bw.Write(can_close);
		}
		
		//--------------------------------------------------------------------------
		// ● 序列化读取(返回class)
		//--------------------------------------------------------------------------
		internal static Game_Message binary_read(BinaryReader br)
		{
			// The constructor runs Clear first, so texts and the callbacks come back empty.
			Game_Message obj = new Game_Message();
			obj.next_face_name = br.ReadString();
			obj.next_face_index = br.ReadInt32();
			obj.face_name = br.ReadString();
			obj.face_index = br.ReadInt32();
			obj.background = br.ReadInt32();
			obj.position = br.ReadInt32();
			
			obj.choice_start = br.ReadInt32();
			obj.choice_max = br.ReadInt32();
			obj.choice_cancel_type = br.ReadInt32();
			
			obj.num_input_variable_id = br.ReadInt32();
			obj.num_input_digits_max = br.ReadInt32();
			
			obj.visible = br.ReadBoolean();
			obj.reverse_face = br.ReadBoolean();
			obj.can_close = br.ReadBoolean();
			return obj;
		}
		
		private static Regex word_matcher {
			get {
				// "cn" switches wrapping to one match per character, since such text has no spaces
				// to break on.
				switch(Vocab.lang)
				{
					case "cn":
						return _word_matcher_cn;
					default:
						return _word_matcher;
				}
			}
		}
		
		internal void add_texts(string p)
		{
			// 384 wide when a face is pending, otherwise 480.
			int message_width = this.next_face_name != "" ? 384 : 480;
			reverse_face = false;
			
			List<String> lines;
			// p is either a key whose lines are copied into a new list, so edits here do not touch
			// the dictionary, or the literal text of a single line.
			if(Globals.event_dictionary.ContainsKey(p)){
				lines = new List<String>(Globals.event_dictionary[p]);
			}else{
				lines = new List<String>(new []{p});
			}
			
			for(int i = 0; i<lines.Count;i++){
				// A tab is the character \x0009, which MeasureLine reads as an icon code;
				// replacing tabs keeps them from being taken as one.
				lines[i] = lines[i].Replace('\t', ' ');
			}
			
			lines = ReplaceCodes(lines);
			for(int i = 0; i<lines.Count;lines = ReplaceCodes(lines),i++){
				if(lines[i].StartsWith("^^^")){
					lines[i] = lines[i].Substring(3);
					this.position = 4;
				}
				// Scans to the first space to cut out the code: "IT_12 x" gives keylen 5 and code
				// "IT_12"; with no space keylen becomes the full length.
				if(lines[i].StartsWith("AR_") || lines[i].StartsWith("IT_") || lines[i].StartsWith("WE_")){
					int keylen = -1;
					char ch=new char();
					while(ch !=' ' && keylen < lines[i].Length - 1){
						keylen ++;
						ch = lines[i][keylen];
					}
					if(ch != ' ') keylen = lines[i].Length;
					string key = "";
					string name ="";
					string[] eng;
					string[] loc;
					string code=lines[i].Substring(0,keylen);
					Globals.item_dictionary.TryGetValue(code, out loc);
					Globals.item_dictionary_en.TryGetValue(code, out eng);
					
					// The lowercased English name is the lookup key, falling back to the code; the
					// shown name prefers the localized entry, then English, then the code.
					if(eng != null && eng.Length>0){
						key = eng[0].ToLowerInvariant();
					}else{
						key=code.ToLowerInvariant();
					}
					name = (loc != null && loc.Length > 0) ? loc[0] : ((eng != null && eng.Length > 0) ? eng[0] : code);
					
					// On a hit the header goes in at i and the original line, now at i+1, is
					// replaced by the name framed by the icon at entry[2], dropping the rest of
					// that line.
					if(Globals.itemNamesEng.ContainsKey(key) &&key.Length > 2){
						this.position = 4;
						lines.Insert(i, Vocab.item_found);
						int[] entry = Globals.itemNamesEng[key];
						int icon =entry[2];
						lines[i+1]=String.Format("\\I[{0}]{1}\\I[{0}]",icon,name);
					}
				}else if(lines[i].EndsWith("has been found!")){
					// "Potion has been found!" gives val "Potion"; if "potion" is a known item the
					// line becomes \I[n]Potion\I[n] under the header.
					String val = lines[i].Replace(" has been found!", "");
					if(Globals.itemNames.ContainsKey(val.ToLowerInvariant()) && val.Length > 2)
					{
						this.position = 4;
						lines.Insert(i, Vocab.item_found);
						lines[i+1]=val;
						lines[i+1] = lines[i+1].Insert(lines[i+1].Length, "\\I[" +Globals.itemNames[val.ToLowerInvariant()][2]+ "]").Insert(0, "\\I[" +Globals.itemNames[val.ToLowerInvariant()][2]+ "]");
					}
				}
				
				// A leading backslash-star is removed and sets reverse_face on the global
				// Globals.game_message instance.
				if(lines[i].StartsWith("\\*")){
					lines[i]= lines[i].MyReplace("\\*", "");
					Globals.game_message.reverse_face = true;
				}
			}
			
			//显示超过一行时将文本拆分到列表项中
			if(this.position != 4){
				// Position 4 lines are queued without wrapping.
				lines = Fit_text_to_width(message_width,lines);
			}
			
			while(lines.Count > 0){
				this.texts.Add(lines[0]);
				lines.RemoveAt(0);
			}
		}
		

		/// <summary>
		/// 强制处理文本的每行长度不超出指定宽度
		/// </summary>
		/// <param name="message_width">最大宽度</param>
		/// <param name="lines">文字列表</param>
		/// <returns>处理后的文字列表</returns>
       public static List<String> Fit_text_to_width(int message_width, List<String> lines)
		{
			// Lines inserted during the loop are visited later, so an overflow that is split off
			// is itself wrapped again.
			for(int i = 0;i<lines.Count;i++){
				MatchCollection matchs = word_matcher.Matches(lines[i]);
				if(matchs.Count >0){
					int j = matchs.Count;
					Match cur_match = matchs[j-1];
					
					String buffer = "";
					// Moves trailing matches into buffer until the line fits; for "aa bb cc" the
					// match "cc" at index 6 gives buffer "cc" and the line becomes Substring(0,5)
					// = "aa bb", dropping the separating space.
					while(MeasureLine(lines[i]) > message_width){
						// A match at index 0 ends the loop, so one word wider than the limit stays
						// on its own line.
						if(cur_match.Index<=0)
							break;
						buffer = buffer.Insert(0, cur_match.Value);
						lines[i] = lines[i].Substring(0, word_matcher == _word_matcher_cn ? cur_match.Index : (cur_match.Index-1));
						if(j ==1)
							break;
						j--;
						cur_match = matchs[j-1];
					}
					if(!String.IsNullOrEmpty(buffer)){
						// The split-off text goes on the next line with one leading space removed.
						if(buffer[0]==' '){
							lines.Insert(i+1, buffer.Remove(0,1));
						}else{
							lines.Insert(i+1, buffer);
						}
					}
					// After the width loop, the braces of any {…} group left on this line are
					// removed.
					while(cur_match != null){
						if(cur_match.Groups[1].Value.StartsWith("{") && cur_match.Groups[1].Value.EndsWith("}"))
						{
							lines[i] = lines[i].Replace(cur_match.Groups[1].Value, cur_match.Groups[1].Value.Substring(1, cur_match.Groups[1].Value.Length-2));
						}
						
						if (j == 1) {
							cur_match = null;
						} else {
							j--;
							cur_match = matchs[j-1];
						}
					}
				}
			}
			return lines;
		}

		/// <summary>
		/// 测量文本长度
		/// </summary>
		/// <param name="text">文字</param>
		/// <returns>文字长度</returns>
		public static int MeasureLine(string text)
		{
			// Walks the text one character at a time; \0 stops measuring, and every other
			// character that is not a code is collected and measured once.
			int len = 0;
			String fixedText="";
			bool looping=false;
			while(looping == false){
				if(text == ""){
					break;
				}
				char cur_char = text[0];
				text = text.Substring(1);
				
				//由于这是与绘图无关的测量长度，所以删掉转义字符再测量
				switch(cur_char)
				{
					case '\x0000':
						looping = true;
						break;
					case '\x0001':
						// Colour code: skips its two digits, e.g. "\x000112Hi" measures only "Hi".
						text = text.Remove(0, 2);
						break;
					case '\x0002':
						text = text.Remove(0, 4);
						break;
					case '\x0009':
						// Icon code: counts 26 and skips four digits, but only when more than
						// three characters follow; otherwise the digits are measured as text.
						if(text.Length > 3){
							len += 26;
							text = text.Remove(0, 4);
						}
						break;
					case '\x0003':
					case '\x0004':
					case '\x0005':
					case '\x0006':
					case '\x0007':
					case '\x0008':
						break;
					default:
						fixedText +=cur_char;
						break;
				}
			}
			len += (int)Globals.Fonts[0].MeasureString(fixedText).X;
			return len;
		}

		public static void ContinueParsing(ref String result)
		{
			// \G becomes \x0002 plus four digits, the layout MeasureLine skips.
			result = regex_gold.Replace(result, String.Format("\x0002{0:0000}", 0));
			// Each remaining marker becomes a control character plus a space; MeasureLine gives
			// the control character zero width.
			result = result.Replace("\\^", "\x0008 ");
			result = result.MyReplace("\\.", "\x0003 ");
			result = result.MyReplace("\\|", "\x0004 ");
			result = result.MyReplace("\\!", "\x0005 ");
			result = result.MyReplace("\\>", "\x0006 ");
			result = result.MyReplace("\\<", "\x0007 ");
			result = regex_nline.Replace(result, "\0");
		}

		private static List<string> ReplaceCodes(List<string> lines)
		{
			// Builds a new list, leaving the input list as it was.
			List<String> parsed_lines = new List<String>(lines.Count);
			for(int i = 0; i< lines.Count;i++){
				String result = lines[i];
				// Each placeholder is replaced only when that command has a bound key, using the
				// first one.
				if(Command.RUN.keys.Count>0){
					result = result.Replace("[COMMAND.RUN]", Command.RUN.keys[0].ToString());
				}
				if(Command.CTRL.keys.Count>0){
					result = result.Replace("[COMMAND.CTRL]", Command.CTRL.keys[0].ToString());
				}
				result = regex_var.Replace(result, delegate(Match m)
				{
					int id = int.Parse(m.Value.Remove(0,3).Remove(m.Length-4,1));
					return Globals.game_variables[id].ToString();
				});
				result = regex_var.Replace(result, delegate(Match m)
				{
					int id = int.Parse(m.Groups[1].Value);
					return Globals.game_variables[id].ToString();
				});
				// \N[n] becomes the loc_name of actor n in Globals.game_actors.
				result = regex_act.Replace(result, delegate(Match m)
				{
					int id = int.Parse(m.Groups[1].Value);
					return Globals.game_actors[id].loc_name;
				});
				result = regex_col.Replace(result, delegate(Match m)
				{
					int id = int.Parse(m.Groups[1].Value);
					// \C[3] becomes "\x000103", a control character plus two digits.
					return "\x0001"+String.Format("{0:00}", id);
				});
				result = regex_ico.Replace(result, delegate(Match m)
				{
					int id = int.Parse(m.Groups[1].Value);
					// \I[12] becomes "\x00090012", a control character plus four digits.
					return "\x0009"+String.Format("{0:0000}", id);
				});
				ContinueParsing(ref result);
				parsed_lines.Add(result);
			}
			return parsed_lines;
		}

		/// <summary>
		/// 清除文字中的代码
		/// </summary>
		private static string clear_codes(String p)
		{
			// Removes any backslash code with an optional bracketed number, e.g. "\C[3]Hi" becomes
			// "Hi".
			return match.Replace(p, delegate(Match m)
			{
				return "";
			});
		}
	}
}
