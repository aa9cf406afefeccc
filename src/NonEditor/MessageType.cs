/*
 * Message severity levels, from None at 0 up to Error at 3.
 */
namespace NonEditor {
  public enum MessageType {
    None = 0,
    Info = 1,
    Warning = 2,
    Error = 3
  }
}
