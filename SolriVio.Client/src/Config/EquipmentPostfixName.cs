/*
 * Config record tying an equipment type and a role requirement to a postfix name, registered
 * through ConfigClass under "EquipmentPostfixNames" as an array type.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("EquipmentPostfixNames", typeof(EquipmentPostfixName[]))]
    public class EquipmentPostfixName
    {
        /// <summary>
        /// Setters are private, so outside code can read these values but not change them.
        /// </summary>
        private int type;
        public int Type
        {
            get { return type; }
            private set { type = value; }
        }

        private int roleRequire;
        public int RoleRequire
        {
            get { return roleRequire; }
            private set { roleRequire = value; }
        }

        private string postfixName;
        public string PostfixName
        {
            get { return postfixName; }
            private set { postfixName = value; }
        }
    }
}
