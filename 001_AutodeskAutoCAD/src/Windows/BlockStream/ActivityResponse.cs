/*
 * Interprets one parsed activity message and reports whether it is a Status action whose data
 * holds a "status" entry equal to "Success", both compared without case.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
  class ActivityResponse
  {
    public string conversationId { get; set; }

    public string action { get; set; }
    public Object data { get; set; }

    public bool IsCompleteResponse
    {
      get
      {
        if (string.Compare(action, "Status", ignoreCase: true) != 0)
          return false;

        // Non-null data of any other type throws here instead of returning false.
        Dictionary<string, Object> dataDictionary = (Dictionary<string, Object>)data;
        Object stateValue = null;
        if (dataDictionary == null || !dataDictionary.TryGetValue("status", out stateValue))
          return false;

        return string.Compare(stateValue as string, "Success", ignoreCase: true) == 0;
      }
    }
  }
}
