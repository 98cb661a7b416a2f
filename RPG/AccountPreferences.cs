/*
 * Stores per-account settings such as display mode, language, key and gamepad bindings, ignored
 * broadcast messages and touch input options, and serializes them to a binary stream. The
 * constructor starts the bindings from copies of the static defaults and assigns a fresh GUID
 * string as the user id. binary_read mirrors binary_write field by field and wraps the trailing
 * fields in a try, so a shorter stream still loads the leading settings.
 */
namespace RPG {
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using Microsoft.Xna.Framework.Input;
    
    public class AccountPreferences:IBinarizable {
    public SDictionary<string, DateTime> broadcast_message_ignore;
    
    public bool fullscreen;
    
    public int favored_language;
    
    public string _user_id;
    
    public int resolution;
    
    public bool _isMuted;
    
    public Dictionary<string, Keys> KKeys;
    
    public Dictionary<string, Buttons> Btns;
    
    public bool check_online_messages = true;
    
    public float inputScale = 1f;
    
    public bool stretch = true;
    
    public int resX = 768;
    
    public int resY = 480;
    
    public bool CutWidth = true;
    
    /// <summary>
    /// binary_read walks these keys in their enumeration order to know which action each stored
    /// code belongs to, so adding, removing or reordering entries changes how existing streams are
    /// decoded.
    /// </summary>
    public static Dictionary<string, Keys> DefaultKKeys = new Dictionary<string, Keys>(){{
"LEFT",
Keys.Left},{
"RIGHT",
Keys.Right},{
"UP",
Keys.Up},{
"DOWN",
Keys.Down},{
"RUN",
Keys.A},{
"BACK/MENU",
Keys.X},{
"ACCEPT",
Keys.Z},{
"HELP",
Keys.F1},{
"PAUSE",
Keys.Escape},{
"CTRL",
Keys.LeftControl},{
"SPACE",
Keys.Space},{
"PAGELEFT",
Keys.PageUp},{
"PAGERIGHT",
Keys.PageDown}};
    
    public static Dictionary<string, Buttons> DefaultBtns = new Dictionary<string, Buttons>(){{
"LEFT",
Buttons.DPadLeft},{
"RIGHT",
Buttons.DPadRight},{
"UP",
Buttons.DPadUp},{
"DOWN",
Buttons.DPadDown},{
"RUN",
Buttons.X},{
"BACK/MENU",
Buttons.B},{
"ACCEPT",
Buttons.A},{
"HELP",
Buttons.Back},{
"PAUSE",
Buttons.Start},{
"CTRL",
Buttons.LeftTrigger},{
"SPACE",
Buttons.RightTrigger},{
"PAGELEFT",
Buttons.LeftShoulder},{
"PAGERIGHT",
Buttons.RightShoulder}};
    
    public int _inputScaleX = 10;
    
    public int _touchOpacityX = 10;
    
    public byte touchOpacity = 255;
    
    public bool inputModeAutoHide = true;
        
        public AccountPreferences(int account_number) {
            // Copies are made so that rebinding an account never alters the shared static
            // defaults.
            this.KKeys = new Dictionary<string, Keys>(AccountPreferences.DefaultKKeys);
            this.Btns = new Dictionary<string, Buttons>(AccountPreferences.DefaultBtns);
            this._user_id = Guid.NewGuid().ToString();
        }
        
        public void binary_write(BinaryWriter bw) {
            bw.Write(this.fullscreen);
            bw.Write(this.stretch);
            bw.Write(this.resolution);
            bw.Write(this.favored_language);
            bw.Write(this.CutWidth);
            bw.Write(this._isMuted);
            // No count or action name is written, only one Int32 per entry in KKeys enumeration
            // order; binary_read expects exactly the DefaultKKeys actions in that order.
            foreach (string i in this.KKeys.Keys) {
                bw.Write(((int)(this.KKeys[i])));
            }
            foreach (string i in this.Btns.Keys) {
                bw.Write(((int)(this.Btns[i])));
            }
            // Writing replaces a null ignore list with an empty one on this object, then stores
            // the count followed by each key and its DateTime.ToBinary value.
            if ((this.broadcast_message_ignore == null)) {
                this.broadcast_message_ignore = new SDictionary<string, DateTime>();
            }
            bw.Write(this.broadcast_message_ignore.Keys.Count);
            foreach (string i in this.broadcast_message_ignore.Keys) {
                bw.Write(i);
                bw.Write(this.broadcast_message_ignore[i].ToBinary());
            }
            bw.Write(this.check_online_messages);
            bw.Write(this._inputScaleX);
            bw.Write(this._touchOpacityX);
            bw.Write(this.inputModeAutoHide);
            bw.Write(this.resX);
            bw.Write(this.resY);
            bw.Write(this._user_id);
        }
        
        public void binary_read(BinaryReader br) {
            this.fullscreen = br.ReadBoolean();
            this.stretch = br.ReadBoolean();
            this.resolution = br.ReadInt32();
            this.favored_language = br.ReadInt32();
            this.CutWidth = br.ReadBoolean();
            this._isMuted = br.ReadBoolean();
            // Rebuilt from the defaults' keys, so each read value is assigned to the action at the
            // same position and no other action names survive a load.
            this.KKeys = new Dictionary<string, Keys>();
            foreach (string i in AccountPreferences.DefaultKKeys.Keys) {
                this.KKeys[i] = ((Keys)(br.ReadInt32()));
            }
            this.Btns = new Dictionary<string, Buttons>();
            foreach (string i in AccountPreferences.DefaultBtns.Keys) {
                this.Btns[i] = ((Buttons)(br.ReadInt32()));
            }
            this.broadcast_message_ignore = new SDictionary<string, DateTime>();
            // Any exception here, such as reaching the end of a shorter stream, is swallowed;
            // fields read before it keep their new values and the rest keep their current values,
            // e.g. a stream ending after the button codes leaves the ignore list empty.
            try {
                int num_bmi = br.ReadInt32();
                for (int i = 0; (i < num_bmi); i = (i + 1)) {
                    string key = br.ReadString();
                    DateTime value = DateTime.FromBinary(br.ReadInt64());
                    this.broadcast_message_ignore[key] = value;
                }
                this.check_online_messages = br.ReadBoolean();
                this._inputScaleX = br.ReadInt32();
                this._touchOpacityX = br.ReadInt32();
                this.inputModeAutoHide = br.ReadBoolean();
                this.resX = br.ReadInt32();
                this.resY = br.ReadInt32();
                this._user_id = br.ReadString();
            }
            catch {
                // Only a missing id is replaced; an id already set by the constructor or an
                // earlier read is kept.
                if ((this._user_id == null)) {
                    this._user_id = Guid.NewGuid().ToString();
                }
            }
        }
    }
}
