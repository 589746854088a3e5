/// <summary>
/// Raised for a note hit, identified by note id and lane indices.
/// </summary>
public delegate void arrowHandler(int noteId, int lineIndex, int noteLineIndex);
/// <summary>
/// Raised for a combo; it carries no data.
/// </summary>
public delegate void comboHandler();
