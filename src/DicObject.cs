namespace KanaToKanjiA
{
/// <summary>
/// KanaToKanji 辞書情報
/// </summary>
public class DicObject
{
	/// <summary>
	/// Both fields start null; the empty constructor assigns neither.
	/// </summary>
	public string kata, kanji;
	public DicObject()
	{
	}
}

}
