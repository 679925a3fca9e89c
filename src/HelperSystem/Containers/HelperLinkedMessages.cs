/*
 * Fixed lookup table that maps a helper message to the further messages tied to it; here, each
 * workbench-placed message maps to the inventory message for the matching tab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HelperSystem.Containers 
{
    public static class HelperLinkedMessages
    {
        static HelperLinkedMessages()
        {
            // Built once in the static constructor, so the table is ready before the first lookup;
            // each entry pairs one source message with its list of linked messages.
            _messages = new List<LinkedMessage>
            {
                new LinkedMessage
                {
                    MessageType = HelperMessageType.WorkbenchEatPlaced,
                    LinkedMessages = new List<HelperMessageType>
                    {
                        HelperMessageType.InventoryOpenEat
                    }
                },
                new LinkedMessage
                {
                    MessageType = HelperMessageType.WorkbenchSmithyPlaced,
                    LinkedMessages = new List<HelperMessageType>
                    {
                        HelperMessageType.InventoryOpenWeapons
                    }
                },
                new LinkedMessage
                {
                    MessageType = HelperMessageType.WorkbenchWoodPlaced,
                    LinkedMessages = new List<HelperMessageType>
                    {
                        HelperMessageType.InventoryOpenConstructions
                    }
                }
            };
        }
        private static List<LinkedMessage> _messages;

        public static List<HelperMessageType> GetLinkedMessages( HelperMessageType message )
        {
            // Linear scan over the three entries that returns the first match; if a message type
            // were listed twice, later entries would never be found.
            for ( int i = 0; i != _messages.Count; i++ )
            {
                if ( _messages[i].MessageType == message )
                {
                    // Returns the stored list itself, so a caller that changes it changes the
                    // table for every later lookup.
                    return _messages[i].LinkedMessages;
                }
            }

            // Any message without an entry, for example InventoryOpenEat, gives null rather than
            // an empty list, so callers must check for null.
            return null;
        }
        
        internal class LinkedMessage
        {
            public HelperMessageType MessageType;
            public List<HelperMessageType> LinkedMessages;
        }
    }
}
