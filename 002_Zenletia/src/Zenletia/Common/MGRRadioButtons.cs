/*
 * Keeps static, process-wide groups of radio buttons keyed by name. SetGroup or Add registers
 * buttons in a group. A button's click calls UpdateState, which turns that button on and every
 * other listed button off. Reset empties all groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.Common {

    public class MGRRadioButtons {

        static Dictionary<string, List<RadioButton>> _dic =
            new Dictionary<string, List<RadioButton>>();

        public static void Reset() {
            foreach (KeyValuePair<string, List<RadioButton>> item in _dic) {
                item.Value.Clear();
            }
            _dic.Clear();
        }

        /// <summary>
        /// Each button is initialised with its position in the argument list, counting from 0,
        /// before it is registered; members already in the group stay.
        /// </summary>
        public static void SetGroup(string sGroupName, params RadioButton[] btns) {
            if (!_dic.ContainsKey(sGroupName)) {
                _dic.Add(sGroupName, new List<RadioButton>());
            }
            for (int i = 0; i < btns.Length; i++) {
                btns[i].Init(i);
                Add(sGroupName, btns[i]);
            }
        }

        public static void Add(string sGroupName, RadioButton btn) {
            if (!_dic.ContainsKey(sGroupName)) {
                _dic.Add(sGroupName, new List<RadioButton>());
            }

            // A button already in the group is not added twice; adding it to a second group
            // updates groupName but leaves it listed in the first.
            if (!_dic[sGroupName].Contains(btn)) {
                btn.groupName = sGroupName;
                _dic[sGroupName].Add(btn);
            }
        }

        public static void Remove(string sGroupName, RadioButton btn) {
            // Even a removal creates an empty group entry when the name is unknown.
            if (!_dic.ContainsKey(sGroupName)) {
                _dic.Add(sGroupName, new List<RadioButton>());
            }

            _dic[sGroupName].Remove(btn);
        }

        public static void UpdateState(string sGroupName, RadioButton btn) {
            if (!_dic.ContainsKey(sGroupName)) {
                _dic.Add(sGroupName, new List<RadioButton>());
            }

            List<RadioButton> btns = _dic[sGroupName];

            for (int i = 0; i < btns.Count; i++) {

                if (null == btns[i]) {
                    continue;
                }

                // If btn is not in the group, every listed button is switched off.
                if (btn == btns[i]) {
                    btns[i].On();
                } else {
                    btns[i].Off();
                }
            }
        }
    }
}
