/*
 * Holds a list of items and returns the first one whose description equals the given text exactly,
 * or null if none does; Itemm is a plain item that carries only that description.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Template.Helpers
{
  [Serializable]
  public class ItemSet 
  {
    public List<IItem> sets = new List<IItem>();

    public IItem ReturnItem(string description)
    {
      return sets.FirstOrDefault(set => set.ReturnDescription() == description);
    }
  }

[Serializable]
  public class Itemm : IItem
  {
      public string description;

      public string ReturnDescription()
      {
          return description;
      }
  }
}
