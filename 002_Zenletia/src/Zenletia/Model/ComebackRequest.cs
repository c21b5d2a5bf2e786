/*
 * Pairs a LINE friend profile and a Goods reward with a mid string.
 */
using UnityEngine;
using Zenletia.Model;
using ZenleTia.Extensions;

namespace Zenletia.Model
{
    public class ComebackRequest
    {
        public LineFriend friendProfile { get; set; }

        public Goods reward { get; set; }

        public string mid { get; set; }
    }
}
