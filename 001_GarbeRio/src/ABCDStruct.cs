/// <summary>
/// Holds four public unsigned 32-bit fields, A through D, together as one value type.
/// </summary>
internal struct ABCDStruct {public uint A, B, C, D;};
