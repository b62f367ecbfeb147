namespace Alravia.Data {
    public class AlraviaFieldInfoDef : AlraviaFieldDef {
        public AlraviaDictionaryInfoDef[] dictionary;
        public AlraviaTriggersInfoDef triggers;
        public AlraviaSecurityInfoDef security;
        public AlraviaProtectionInfoDef[] protection;
        public bool[] index;
        public string[] indexKey;

        public AlraviaFieldInfoDef() {
            init();
        }

        public override void init() {

            // Resets the base field definition before the slot arrays are rebuilt.
            base.init();

            // Each of the 128 slots gets its own instance, so no slot is null after init, and
            // calling init again discards every earlier entry.
            dictionary = new AlraviaDictionaryInfoDef[128];
            for (int i = 0; i<128; i++) {
                dictionary[i] = new AlraviaDictionaryInfoDef();
            }

            protection = new AlraviaProtectionInfoDef[128];
            for (int i = 0; i < 128; i++) {
                protection[i] = new AlraviaProtectionInfoDef();
            }

            index = new bool[128];
            for (int i = 0; i < 128; i++) {
                index[i] = false;
            }
            
            indexKey = new string[128];
            for (int i = 0; i < 128; i++) {
                // Keys start as empty strings, not null.
                indexKey[i] = "";
            }

            triggers = new AlraviaTriggersInfoDef();
            security = new AlraviaSecurityInfoDef();
            
        }
    }
}
