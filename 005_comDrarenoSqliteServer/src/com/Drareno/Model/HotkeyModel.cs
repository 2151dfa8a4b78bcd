using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace com.Drareno.Model
{
    /// <summary>
    /// A hotkey row. HotkeyCodeText is the stored text: WPF Key names joined by '+', modifiers
    /// first, e.g. "LeftCtrl+LeftAlt+N"; HotkeyCode gives those keys.
    /// </summary>
    public class HotkeyModel
    {
        public int Id { get; set; }
        public int HotkeyTypeId { get; set; }
        public string Action { get; set; }
        public string Hotkey { get; set; }
        public string HotkeyCodeText { get; set; }

        public HotkeyModel(int id, int hotkeyTypeId, string action, string hotkey, string hotkeyCode)
        {
            Id = id;
            HotkeyTypeId = hotkeyTypeId;
            Action = action;
            Hotkey = hotkey;
            HotkeyCodeText = hotkeyCode;
        }

        public List<Key> HotkeyCode
        {
            get
            {
                List<Key> keys = new List<Key>();
                foreach (string name in HotkeyCodeText.Split('+'))
                {
                    keys.Add((Key)Enum.Parse(typeof(Key), name));
                }
                return keys;
            }
        }
    }
}
