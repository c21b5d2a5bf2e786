/*
 * Holds pets keyed by string, null until something assigns the dictionary.
 */
using Zenletia.Model;
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class ParsedPets
    {
        public Dictionary<string, Pet> pets = null;
    }
}
