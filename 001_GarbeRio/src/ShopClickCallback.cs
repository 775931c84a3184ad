/// <summary>
/// Called when a shop list item is pressed; action is 0 for the main press and 2 for the
/// secondary one.
/// </summary>
public delegate void ShopClickCallback(object data, int action);
