namespace PanicButton {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        
        public partial class Id {
            public const int button_ahora_no = 0x7f080000;
            public const int message = 0x7f080001;
            public const int user = 0x7f080002;
            public const int password = 0x7f080003;
            public const int remember_switch = 0x7f080004;
            public const int new_password = 0x7f080005;
            public const int create_account_link = 0x7f080006;
            public const int recovery_error_textview = 0x7f080007;
            public const int recovery_next_button = 0x7f080008;
            public const int phone_login_edittext = 0x7f080009;
            public const int navigation = 0x7f08000a;
            public const int frameContainer = 0x7f08000b;
            public const int botton_home = 0x7f08000c;
            public const int botton_contact = 0x7f08000d;
            public const int botton_profile = 0x7f08000e;
            public const int navigation_maps = 0x7f08000f;
            public const int lvContacto = 0x7f080010;
            public const int webView = 0x7f080011;
            public const int nombre = 0x7f080012;
            public const int telefono = 0x7f080013;
            public const int panic_button = 0x7f080014;
            public const int file_button = 0x7f080015;
            public const int file_name = 0x7f080016;
            public const int save_button = 0x7f080017;
            public const int show_contacts_button = 0x7f080018;
        }
        
        public partial class Layout {
            public const int activity_login = 0x7f0b0000;
            public const int recovery = 0x7f0b0001;
            public const int activity_home = 0x7f0b0002;
            public const int mispanic = 0x7f0b0003;
            public const int mapa = 0x7f0b0004;
            public const int home = 0x7f0b0005;
            public const int create_account = 0x7f0b0006;
            public const int contact = 0x7f0b0007;
            public const int update_user = 0x7f0b0008;
            public const int contact_row = 0x7f0b0009;
        }
        
        public partial class Style {
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
