/*
 * Reads tab-separated katakana-to-kanji dictionaries and text files, splits each text line into
 * runs of katakana and runs of other characters, and swaps each katakana run that exactly matches
 * a dictionary key for its kanji. TextOpe keeps the dictionary, the input lines and one output
 * buffer. Call setMainForm and setBackgroundWorker first, then readDicAndDoc, then
 * convertKataToKanji; both of the last two report progress through that worker. PropertyOpe saves
 * and restores the states of a tab page's controls, plus a text box's font and colors, in a
 * tab-separated settings file.
 */
namespace KanaToKanjiA
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Drawing;
  using System.Text;
  using System.IO;

  public class MFormInf
  {
    /// <summary>
    /// Set by setMainForm; TextOpe uses it to report files that are missing, so it must be set
    /// before readDicAndDoc runs.
    /// </summary>
    public MainForm mform;

    public MFormInf()
    {
    }

    public void setMainForm(MainForm mf)
    {
      mform = mf;
    }

    public static void println(string str)
    {
      MainForm.println(str);
    }

    public static void tprintln(string str)
    {
      MainForm.tprintln(str);
    }

    public static void tprint(string str)
    {
      MainForm.tprint(str);
    }
  }

  internal sealed class Program
  {
    [STAThread]
    private static void Main(string[] args)
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new MainForm());
    }
  }

  public class PropertyOpe : MFormInf
  {
    private static string propPath = "PropetyListFile.txt";

    private new MainForm mform;

    /// <summary>
    /// Each line is split on tabs with empty fields dropped. Lines with fewer than four fields are
    /// control states, such as "checkBox1\tTrue". Lines with four or more are Font, BColor or
    /// FColor lines, such as "BColor\t255\t255\t255".
    /// </summary>
    public void readPropertyInfo(TabPage tbpg, TextBox tbox)
    {
      if (!File.Exists(propPath))
      {
        MessageBox.Show("初期値設定ファイルが在りません。", "読込エラー");
        return;
      }
      string[] lines = getLines(propPath);
      foreach (string line in lines)
      {
        string[] words = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length < 4)
        {
          setValuesToComponents(words, tbpg);
        }
        else
        {
          setColorFontToBox(words, tbox);
        }
      }
    }

    /// <summary>
    /// Only "Italic" and "Bold" are recognized; any other style name, including a combined one like
    /// "Bold, Italic", gives Regular. The size is parsed with the current culture, as
    /// savePropertyInfo wrote it.
    /// </summary>
    private void setColorFontToBox(string[] words, TextBox tbox)
    {
      if (words[0].Equals("Font"))
      {
        FontStyle style = FontStyle.Regular;
        if (words[3].Equals("Italic"))
        {
          style = FontStyle.Italic;
        }
        else if (words[3].Equals("Bold"))
        {
          style = FontStyle.Bold;
        }
        tbox.Font = new Font(words[1], (float)Convert.ToDouble(words[2]), style);
      }
      else if (words[0].Equals("BColor"))
      {
        int[] rgb = getRGBIntValue(words[1], words[2], words[3]);
        // Only R, G and B are stored, so alpha is always set fully opaque.
        tbox.BackColor = Color.FromArgb(255, rgb[0], rgb[1], rgb[2]);
      }
      else if (words[0].Equals("FColor"))
      {
        int[] rgb = getRGBIntValue(words[1], words[2], words[3]);
        tbox.ForeColor = Color.FromArgb(255, rgb[0], rgb[1], rgb[2]);
      }
    }

    private int[] getRGBIntValue(string r, string g, string b)
    {
      int[] values = new int[3];
      values[0] = Convert.ToInt32(r);
      values[1] = Convert.ToInt32(g);
      values[2] = Convert.ToInt32(b);
      return values;
    }

    /// <summary>
    /// Scans the page's top-level controls and looks one level into group boxes, whose children are
    /// all cast to RadioButton. A matching RadioButton or CheckBox ends the scan. TextBox and
    /// ComboBox matches let it go on.
    /// </summary>
    private void setValuesToComponents(string[] words, TabPage tbpg)
    {
      for (int idx = 0; idx < tbpg.Controls.Count; idx++)
      {
        Control ctrl = tbpg.Controls[idx];
        string typeName = ctrl.GetType().ToString();
        if (typeName.Equals("System.Windows.Forms.GroupBox"))
        {
          Control.ControlCollection children = ctrl.Controls;
          for (int n = 0; n < children.Count; n++)
          {
            RadioButton radio = (RadioButton)children[n];
            if (words[0].Equals(radio.Name))
            {
              if (words[1].Equals("True"))
              {
                radio.Checked = true;
                // A radio button checked from a group box also takes the focus.
                radio.Select();
              }
              else
              {
                radio.Checked = false;
              }
            }
          }
        }
        if (typeName.Equals("System.Windows.Forms.RadioButton"))
        {
          if (words[0].Equals(ctrl.Name))
          {
            ((RadioButton)ctrl).Checked = words[1].Equals("True");
            return;
          }
        }
        if (typeName.Equals("System.Windows.Forms.CheckBox"))
        {
          if (words[0].Equals(ctrl.Name))
          {
            ((CheckBox)ctrl).Checked = words[1].Equals("True");
            return;
          }
        }
        if (typeName.Equals("System.Windows.Forms.TextBox"))
        {
          // A text box saved with empty text loses its empty field on reading, leaving one word;
          // the length check skips it so the box keeps its current text.
          if (words[0].Equals(ctrl.Name) && words.Length > 1)
          {
            TextBox box = (TextBox)ctrl;
            box.Text = words[1];
            // Puts the caret after the last character with nothing selected.
            box.Select(box.Text.Length, 0);
          }
        }
        if (typeName.Equals("System.Windows.Forms.ComboBox"))
        {
          if (words[0].Equals(ctrl.Name))
          {
            ((ComboBox)ctrl).SelectedIndex = Convert.ToInt32(words[1]);
          }
        }
      }
    }

    private string[] getLines(string fname)
    {
      return File.ReadAllLines(fname);
    }

    /// <summary>
    /// Writes one "name\tvalue" line per control in the layout readPropertyInfo reads, then the
    /// Font, BColor and FColor lines. FileMode.Create replaces any earlier file.
    /// </summary>
    public void savePropertyInfo(TabPage tbpg, TextBox tbox)
    {
      using FileStream fs = new FileStream(propPath, FileMode.Create, FileAccess.Write);
      using StreamWriter writer = new StreamWriter(fs, Encoding.UTF8);
      string nl = "\r\n";
      string line;
      for (int idx = 0; idx < tbpg.Controls.Count; idx++)
      {
        Control ctrl = tbpg.Controls[idx];
        string typeName = ctrl.GetType().ToString();
        if (typeName.Equals("System.Windows.Forms.GroupBox"))
        {
          Control.ControlCollection children = ctrl.Controls;
          for (int n = 0; n < children.Count; n++)
          {
            RadioButton radio = (RadioButton)children[n];
            // A bool becomes "True" or "False", which the reader compares with "True".
            line = radio.Name + "\t" + radio.Checked;
            writer.Write(line + nl);
          }
        }
        if (typeName.Equals("System.Windows.Forms.RadioButton"))
        {
          line = ctrl.Name + "\t" + ((RadioButton)ctrl).Checked;
          writer.Write(line + nl);
        }
        if (typeName.Equals("System.Windows.Forms.CheckBox"))
        {
          line = ctrl.Name + "\t" + ((CheckBox)ctrl).Checked;
          writer.Write(line + nl);
        }
        if (typeName.Equals("System.Windows.Forms.TextBox"))
        {
          line = ctrl.Name + "\t" + ctrl.Text;
          writer.Write(line + nl);
        }
        if (typeName.Equals("System.Windows.Forms.ComboBox"))
        {
          line = ctrl.Name + "\t" + ((ComboBox)ctrl).SelectedIndex;
          writer.Write(line + nl);
        }
      }
      Font font = tbox.Font;
      // Font.Style is written by its enum name, for example "Bold", which setColorFontToBox
      // compares against.
      string fontLine = "Font\t" + font.Name + "\t" + font.Size + "\t" + font.Style;
      writer.Write(fontLine + nl);
      string backLine = "BColor\t" + tbox.BackColor.R.ToString() + "\t" + tbox.BackColor.G.ToString() + "\t" + tbox.BackColor.B.ToString();
      writer.Write(backLine + nl);
      string foreLine = "FColor\t" + tbox.ForeColor.R.ToString() + "\t" + tbox.ForeColor.G.ToString() + "\t" + tbox.ForeColor.B.ToString();
      writer.Write(foreLine + nl);
      writer.Close();
      fs.Close();
    }
  }

  public class TextOpe : MFormInf
  {
    private BackgroundWorker worker;
    private DoWorkEventArgs dwEventArgs;
    private List<string> bunList = new List<string>();
    private List<DicObject> dobjList = new List<DicObject>();
    private StringBuilder glbBuffer = new StringBuilder();
    /// <summary>
    /// 0 echoes each source line followed by a blank line, 1 echoes it followed by a tab, and 2
    /// leaves the source line out.
    /// </summary>
    private int dispStyleInt = 0;
    private bool canShowNo = false;

    public void setNumberFlag(bool b)
    {
      canShowNo = b;
    }

    public void setDisplayStyle(int v)
    {
      dispStyleInt = v;
    }

    public StringBuilder getGlbBuffer()
    {
      return glbBuffer;
    }

    /// <summary>
    /// The file is always created or overwritten; null or empty text writes no characters.
    /// </summary>
    public void saveText(string text, string fname, string encodStr)
    {
      using FileStream fs = new FileStream(fname, FileMode.Create, FileAccess.Write);
      using StreamWriter writer = new StreamWriter(fs, Encoding.GetEncoding(encodStr));
      if (text != null && text.Length > 0)
      {
        writer.Write(text);
      }
      writer.Close();
      fs.Close();
    }

    /// <summary>
    /// Returns state 3 for katakana from U+30A1 to U+30FA or the long vowel mark U+30FC, and state
    /// 2 for anything else.
    /// </summary>
    private int classifyChar(char c, int i, int len)
    {
      if ((c >= '\u30A1' && c <= '\u30FA') || c == '\u30FC')
      {
        return 3;
      }
      return 2;
    }

    /// <summary>
    /// Flushes a pending katakana run, converted, before starting or extending a non-katakana run.
    /// Returning 1 sends the loop back to classify the next character.
    /// </summary>
    private int parseNonKata(char c, StringBuilder kSB, StringBuilder nkSB)
    {
      if (kSB.Length > 0)
      {
        setGlobalBuffer(kSB, 0);
        kSB.Clear();
      }
      nkSB.Append(c);
      return 1;
    }

    /// <summary>
    /// Flushes a pending non-katakana run unchanged before extending the katakana run.
    /// </summary>
    private int parseKata(char c, StringBuilder kSB, StringBuilder nkSB)
    {
      if (nkSB.Length > 0)
      {
        setGlobalBuffer(nkSB, 1);
        nkSB.Clear();
      }
      kSB.Append(c);
      return 1;
    }

    private void lastShow(StringBuilder kSB, StringBuilder nkSB)
    {
      if (kSB.Length > 0)
      {
        setGlobalBuffer(kSB, 0);
      }
      if (nkSB.Length > 0)
      {
        setGlobalBuffer(nkSB, 1);
      }
    }

    /// <summary>
    /// Type 0 goes through the dictionary; types 1 and 2 are appended as they are.
    /// </summary>
    private void setGlobalBuffer(StringBuilder sb, int type)
    {
      if (type == 0)
      {
        glbBuffer.Append(replaceByKanji(sb.ToString()));
      }
      else if (type == 1 || type == 2)
      {
        glbBuffer.Append(sb.ToString());
      }
    }

    /// <summary>
    /// Linear search in which the first matching entry wins, so earlier duplicates hide later ones.
    /// Only a whole run matches: with only the key "アイ", the run "アイウ" stays unchanged.
    /// </summary>
    private string replaceByKanji(string kana)
    {
      foreach (DicObject dobj in dobjList)
      {
        if (kana.Equals(dobj.kata))
        {
          return dobj.kanji;
        }
      }
      return kana;
    }

    /// <summary>
    /// For "aアb": 'a' is classified 2 and stored; 'ア' is classified 3, which flushes "a" unchanged;
    /// 'b' flushes "ア" through the dictionary; at the end lastShow flushes "b". Every line, empty
    /// ones too, ends with "\r\n".
    /// </summary>
    public void convertKataToKanji()
    {
      int count = 0;
      foreach (string sentence in bunList)
      {
        // Computed before the count goes up, so four lines report 0, 25, 50 and 75, never 100.
        int percent = (int)((float)count / bunList.Count * 100f);
        worker.ReportProgress(percent);
        count++;
        if (sentence.Length > 0 && dispStyleInt != 2)
        {
          setGlobalBuffer(new StringBuilder(sentence), 2);
          if (dispStyleInt == 0)
          {
            setGlobalBuffer(new StringBuilder("\r\n\r\n"), 2);
          }
          else if (dispStyleInt == 1)
          {
            setGlobalBuffer(new StringBuilder("\t"), 2);
          }
        }
        StringBuilder nonKataSB = new StringBuilder();
        StringBuilder kataSB = new StringBuilder();
        char[] chars = sentence.ToCharArray();
        int pos = 0;
        int state = 1;
        // No state handler returns 0, so the loop ends only through the break at the end of the
        // line.
        while (state > 0)
        {
          if (pos > chars.Length - 1)
          {
            // At most one buffer holds text here, because starting either kind of run flushes the
            // other.
            lastShow(kataSB, nonKataSB);
            break;
          }
          char ch = chars[pos];
          switch (state)
          {
            case 1:
              state = classifyChar(ch, pos, chars.Length);
              break;
            case 2:
              state = parseNonKata(ch, kataSB, nonKataSB);
              pos++;
              break;
            case 3:
              state = parseKata(ch, kataSB, nonKataSB);
              pos++;
              break;
          }
        }
        setGlobalBuffer(new StringBuilder("\r\n"), 2);
      }
    }

    /// <summary>
    /// Lines with fewer than two non-empty tab fields are skipped; fields after the second are
    /// ignored.
    /// </summary>
    private void createDicObject(string str)
    {
      string[] words = str.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length >= 2)
      {
        DicObject dobj = new DicObject();
        dobj.kata = words[0];
        dobj.kanji = words[1];
        dobjList.Add(dobj);
      }
    }

    /// <summary>
    /// Clears the dictionary, the lines and the output before loading, so each call starts fresh.
    /// Each array entry holds a path and an encoding name, and dictionaries are loaded before
    /// documents.
    /// </summary>
    public void readDicAndDoc(List<string[]> kkList, List<string[]> doList)
    {
      dobjList.Clear();
      bunList.Clear();
      glbBuffer.Clear();
      addItemToList(kkList, 0);
      addItemToList(doList, 1);
    }

    private void addItemToList(List<string[]> pathList, int type)
    {
      foreach (string[] entry in pathList)
      {
        string path = entry[0];
        string encodStr = entry[1];
        // A missing file stops reading the rest of that list after its path is reported to the
        // form.
        if (!File.Exists(path))
        {
          mform.setErrorMessage(path + "\r\n");
          return;
        }
        string[] lines = getLines(path, encodStr);
        foreach (string line in lines)
        {
          if (type == 0)
          {
            createDicObject(line);
          }
          else if (type == 1)
          {
            bunList.Add(line);
          }
        }
      }
    }

    public string[] getLines(string fname, string encodStr)
    {
      using StreamReader reader = new StreamReader(fname, Encoding.GetEncoding(encodStr));
      List<string> lines = new List<string>();
      int lineCount = 0;
      int progress = 0;
      while (reader.Peek() > -1)
      {
        lines.Add(reader.ReadLine());
        // Progress goes up by one for each 1000 lines read, counting the first line. It is reset
        // to 0 once it reaches 100, so no report passes 100.
        if (lineCount % 1000 == 0)
        {
          progress++;
        }
        lineCount++;
        // Reports once for each line read, with the capped value described above.
        worker.ReportProgress(progress);
        if (progress > 99)
        {
          progress = 0;
        }
      }
      reader.Close();
      return lines.ToArray();
    }

    public void setBackgroundWorker(BackgroundWorker bkw)
    {
      worker = bkw;
    }

    public void setDoWorkEventArgs(DoWorkEventArgs args)
    {
      dwEventArgs = args;
    }
  }
}
