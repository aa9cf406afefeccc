/*
 * Platform and build bit flags, combinable with bitwise or.
 */
using System;

[Flags]
public enum EnablePlatformType {
  PC = 1 << 0,
  Console = 1 << 1,
  Mobile = 1 << 2,
  
  Debug = 1 << 3,
  
  /// <summary>
  /// Equals Editor (16), so both names test alike.
  /// </summary>
  Release = Editor,
  
  Editor = 1 << 4
}
