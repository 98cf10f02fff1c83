/// <summary>
/// 设备目前访问互联网的连接方式.
/// </summary>
public enum NetType
{
	/// <summary>
	/// None means the device has no connection.
	/// </summary>
	None,
	TwoG,
	ThreeG,
	Wifi,
	Line,
}
