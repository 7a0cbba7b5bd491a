/*
 * List of persisted dictionaries. FindByName matches names ignoring case, returns null when none
 * match and throws when more than one does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class PersistedDataStructures : List<PersistedDataStructure>
{
    public PersistedDataStructure FindByName(string name)
    {
        return this.SingleOrDefault(structure => structure.Name.Equals(name, System.StringComparison.InvariantCultureIgnoreCase));
    }
}
