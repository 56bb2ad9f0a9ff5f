/*
 * Carries one server event's category, name and message to AutomationEvent handlers. Only the
 * three-argument constructor sets Category; the two-argument ones leave it null unless the setter
 * is used.
 */
using System;

namespace Automation {
    public class AutomationEventHandlerArgs : EventArgs {
        private string name;
        public string Name {
            get { return name; }
        }
        private object message;
        public object Message {
            get { return message; }
        }
        private string category;
        public string Category {
            get { return category; }
            set { category = value; }
        }
        /// <summary>
        /// The string overload stores into the same object field as the one below, so handlers
        /// always read Message as object.
        /// </summary>
        public AutomationEventHandlerArgs(string name, string msg) {
            this.name = name;
            message = msg;
        }
        public AutomationEventHandlerArgs(string name, object msg) {
            this.name = name;
            message = msg;
        }

        public AutomationEventHandlerArgs(string category, string name, object msg) {
            this.category = category;
            this.name = name;
            message = msg;
        }
    }
}
