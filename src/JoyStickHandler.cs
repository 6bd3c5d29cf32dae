/// <summary>
/// Callback signature for joystick events, receiving the sender and a JoyStickArgs payload.
/// </summary>
public delegate void JoyStickHandler(object o, JoyStickArgs e);
