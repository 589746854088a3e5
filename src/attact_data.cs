/// <summary>
/// One attract screen: the event that draws it (evt_ + method_call) and how long it stays up.
/// </summary>
public class attact_data
{
    public string method_call;
    public double time;

    public attact_data(string method_call, double time)
    {
        this.method_call = method_call;
        this.time = time;
    }
}
