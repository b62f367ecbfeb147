/*
 * Holds per-field metadata in arrays sized by AlraviaServerInterface.MAX_FIELDS, plus one trigger
 * and one security definition, on top of a base field definition. The constructor calls init,
 * which runs the base init and then builds all four arrays again, so any later call to init resets
 * every entry.
 */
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

            base.init();

            // Each of the MAX_FIELDS slots gets its own instance, so no slot is null after init, and
            // calling init again discards every earlier entry.
            dictionary = new AlraviaDictionaryInfoDef[AlraviaServerInterface.MAX_FIELDS];
            for (int i = 0; i<AlraviaServerInterface.MAX_FIELDS; i++) {
                dictionary[i] = new AlraviaDictionaryInfoDef();
            }

            protection = new AlraviaProtectionInfoDef[AlraviaServerInterface.MAX_FIELDS];
            for (int i = 0; i < AlraviaServerInterface.MAX_FIELDS; i++) {
                protection[i] = new AlraviaProtectionInfoDef();
            }

            // The index and indexKey arrays run parallel to the others: slot i starts as not
            // indexed, and its key is an empty string rather than null.
            index = new bool[AlraviaServerInterface.MAX_FIELDS];
            for (int i = 0; i < AlraviaServerInterface.MAX_FIELDS; i++) {
                index[i] = false;
            }
            
            indexKey = new string[AlraviaServerInterface.MAX_FIELDS];
            for (int i = 0; i < AlraviaServerInterface.MAX_FIELDS; i++) {
                indexKey[i] = "";
            }

            // Unlike the arrays, these are single objects shared by all fields, and each init
            // replaces them with fresh instances.
            triggers = new AlraviaTriggersInfoDef();
            security = new AlraviaSecurityInfoDef();
            
        }
    }
}
