/*
 * Default timeouts and a worker limit derived from the processor count.
 */
using System;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
  class DasLocalConfiguration
  {
    public TimeSpan IdleTimeout { set; get; } = TimeSpan.FromSeconds(10);
    public TimeSpan JobTimeout { set; get; } = TimeSpan.FromMinutes(10);
    /// <summary>
    /// 8 cores give 2, 32 give 10, and 2 give 1.
    /// </summary>
    public int MaxParallelism { set; get; } = Math.Max(
      1,
      Environment.ProcessorCount > 16
      ? Environment.ProcessorCount / 3
      : Environment.ProcessorCount / 4);
  }
}
