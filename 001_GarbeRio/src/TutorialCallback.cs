/// <summary>
/// Signature for a callback that receives one value of any type.
/// </summary>
public delegate void TutorialCallback(object data);
