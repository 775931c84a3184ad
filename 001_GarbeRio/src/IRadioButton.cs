/// <summary>
/// Requires implementers to expose a read-write boolean Value and a read-write name string.
/// </summary>
public interface IRadioButton
{
    bool Value { get; set; }
    string name { get; set; }
}
