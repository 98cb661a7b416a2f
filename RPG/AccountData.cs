/*
 * Holds one account slot's identity and credentials, gives a display label for it, and saves or
 * loads it through a BinaryWriter/BinaryReader pair that must use the same field order.
 */
namespace RPG {
    using global::System.IO;
    
    public class AccountData:IBinarizable {
        public string username;
        
        public string password;
        
        /// <summary>
        /// plus_mode and file_exists are not written by binary_write, so an instance read from a
        /// stream keeps false and true.
        /// </summary>
        public bool plus_mode = false;
    
    public bool file_exists = true;
    
    private int i;
    
    public string displayname;
    
    public int account_number {get;internal set;}
    
        public AccountData(int i) {
            this.account_number = i;
        }
        
        public AccountData(BinaryReader br) {
            this.binary_read(br);
        }
        
        /// <summary>
        /// Example: username null, account_number 3, plus_mode true gives "Guest_3+"; an empty
        /// string read back from a stream also counts as no username.
        /// </summary>
        public override string ToString() {
            if ((this.file_exists == false)) {
                return "Empty";
            }
            string temp;
            if (string.IsNullOrEmpty(this.username)) {
                temp = string.Format("Guest_{0}", this.account_number);
            }
            else {
                temp = this.username;
            }
            if ((this.plus_mode == false)) {
                return temp;
            }
            else {
                return (temp + "+");
            }
        }
        
        public void binary_write(BinaryWriter bw) {
            bw.Write(this.account_number);
            bw.Write(this.username ?? string.Empty);
            bw.Write(this.password ?? string.Empty);
            bw.Write(this.displayname ?? string.Empty);
        }
        
        public void binary_read(BinaryReader br) {
            this.account_number = br.ReadInt32();
            this.username = br.ReadString();
            this.password = br.ReadString();
            this.displayname = br.ReadString();
        }
    }
}
