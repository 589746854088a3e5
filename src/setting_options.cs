using System;
using Newtonsoft.Json;

/// <summary>
/// One operator setting or audit counter. With a step (increments) above 0, options holds
/// { minimum, maximum } and the value is which itself. With step 0, options is the list of
/// choices and the value is options[which]. Saved and loaded with its IOFeature group as JSON.
/// </summary>
public class setting_options
{
    public object[] options;
    public int which;
    public int increments;
    public string display_string;
    public string value_type;

    [JsonConstructor]
    public setting_options(object[] options, int which, int increments, string display_string, string value_type)
    {
        this.options = options;
        this.which = which;
        this.increments = increments;
        this.display_string = display_string;
        this.value_type = value_type;
    }

    /// <summary>
    /// The value as the code uses it: an int for numbers, a bool for toggles, a string for named
    /// choices.
    /// </summary>
    [JsonIgnore]
    public dynamic value
    {
        get { return _getValue(); }
        set
        {
            if (increments > 0)
            {
                which = Convert.ToInt32(value);
                return;
            }
            for (int i = 0; i < options.Length; i++)
            {
                if (plain(options[i]).Equals(plain(value)))
                {
                    which = i;
                    return;
                }
            }
        }
    }

    public object _getValue()
    {
        if (increments > 0)
        {
            return which;
        }
        return plain(options[which]);
    }

    // JSON gives whole numbers back as long; the code reads them as int.
    static object plain(object o)
    {
        if (o is long || o is short || o is byte)
        {
            return Convert.ToInt32(o);
        }
        return o;
    }

    /// <summary>
    /// Steps up, stopping at the maximum; a list of choices goes round to its first entry.
    /// </summary>
    public void inc(bool adjusting = false)
    {
        if (increments > 0)
        {
            which = Math.Min(which + increments, Convert.ToInt32(options[1]));
        }
        else
        {
            which = (which + 1) % options.Length;
        }
    }

    /// <summary>
    /// Steps down, stopping at the minimum; a list of choices goes round to its last entry.
    /// </summary>
    public void dec(bool adjusting = false)
    {
        if (increments > 0)
        {
            which = Math.Max(which - increments, Convert.ToInt32(options[0]));
        }
        else
        {
            which = (which + options.Length - 1) % options.Length;
        }
    }
}
