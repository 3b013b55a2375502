/*
 * Builds a converter window with two tabs and a top strip of buttons, then runs the conversion on
 * a BackgroundWorker. The convert click copies the dictionary and document path/encoding rows, the
 * chosen display style and the line-number flag into textOpe, then starts the worker. The worker
 * reads both files and converts them, and textOpe reports progress and missing paths back through
 * worker and setErrorMessage. On completion the result box gets textOpe's global buffer. Settings
 * go through propOpe when the form loads and closes, and the static mainForm lets the static print
 * helpers reach the result box.
 */
namespace KanaToKanjiA
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Drawing;
  using System.Text;

  public class MainForm : Form
  {
    /// <summary>
    /// Set by every constructor call, so tprint writes to the most recently constructed form;
    /// before any form exists tprint throws NullReferenceException.
    /// </summary>
    private static MainForm mainForm;

    public TabControl tabControl = new TabControl();
    public TabPage textPage = new TabPage("テキスト");
    public TabPage settingPage = new TabPage("設定");
    public TextBox resultBox = new TextBox();
    // Index 0 is the dictionary, 1 the document and 2 the output file.
    public TextBox[] pathBoxes = new TextBox[3];
    /// <summary>
    /// Parallel to pathBoxes, with the same index meaning; each Text is an encoding name passed
    /// straight on.
    /// </summary>
    public ComboBox[] encCombos = new ComboBox[3];
    /// <summary>
    /// The index is the style number given to textOpe: 0 puts source and result on separate lines,
    /// 1 puts them side by side, 2 shows only the result.
    /// </summary>
    public RadioButton[] styleRadios = new RadioButton[3];
    public CheckBox numberCheck = new CheckBox();
    public Button fontButton = new Button();
    public Button backColorButton = new Button();
    public Button foreColorButton = new Button();
    public Button convertButton = new Button();
    public Button saveButton = new Button();
    public ProgressBar progressBar = new ProgressBar();
    public BackgroundWorker worker = new BackgroundWorker();
    public TextOpe textOpe = new TextOpe();
    /// <summary>
    /// Filled by the worker with missing paths, emptied before each run and shown when the run
    /// completes.
    /// </summary>
    public StringBuilder errMsgSB = new StringBuilder();
    private PropertyOpe propOpe = new PropertyOpe();
    /// <summary>
    /// Built on the UI thread at click time, so the worker never reads the controls; each holds one
    /// {path, encoding} pair.
    /// </summary>
    private List<string[]> dicList, docList;

    public MainForm()
    {
      mainForm = this;
      Text = "KanaToKanjiA";
      Size = new Size(640, 440);
      // Mono draws no Japanese button text in its default font.
      Font = new Font("Noto Sans CJK JP", 9);
      resultBox.Multiline = true;
      resultBox.ScrollBars = ScrollBars.Both;
      resultBox.WordWrap = false;
      resultBox.Dock = DockStyle.Fill;
      textPage.Controls.Add(resultBox);
      // Names join a prefix and a suffix, so for example i = 1 gives "docPathBox" and
      // "docEncCombo".
      string[] names = { "dic", "doc", "out" };
      string[] labels = { "辞書ファイル", "文書ファイル", "出力ファイル" };
      for (int i = 0; i < pathBoxes.Length; i++)
      {
        // Rows are 30 px apart, at y = 15, 45 and 75; labels sit 3 px lower so their text lines up
        // with the boxes.
        place(new Label(), settingPage, labels[i], 10, 18 + 30 * i, 90);
        pathBoxes[i] = place(new TextBox(), settingPage, "", 100, 15 + 30 * i, 360);
        pathBoxes[i].Name = names[i] + "PathBox";
        encCombos[i] = place(new ComboBox(), settingPage, "", 470, 15 + 30 * i, 100);
        encCombos[i].Name = names[i] + "EncCombo";
        // DropDownList keeps Text to exactly one of the three encoding names, with utf-8
        // preselected.
        encCombos[i].DropDownStyle = ComboBoxStyle.DropDownList;
        encCombos[i].Items.AddRange(new object[] { "utf-8", "shift_jis", "euc-jp" });
        encCombos[i].SelectedIndex = 0;
      }
      // Starts at y = 110, just below the third row, which begins at 75.
      GroupBox styleGroup = place(new GroupBox(), settingPage, "表示形式", 10, 110, 300);
      styleGroup.Height = 100;
      string[] styles = { "原文と変換文を上下に", "原文と変換文を左右に", "変換文のみ" };
      for (int i = 0; i < styleRadios.Length; i++)
      {
        styleRadios[i] = place(new RadioButton(), styleGroup, styles[i], 10, 20 + 25 * i, 250);
        styleRadios[i].Name = "styleRadio" + i;
      }
      // The radios share one group box, so checking style 0 here leaves exactly one checked.
      styleRadios[0].Checked = true;
      place(numberCheck, settingPage, "行番号を表示", 10, 220, 200).Name = "numberCheck";
      place(fontButton, settingPage, "フォント", 10, 255, 100).Click += fontButtonClick;
      // Both colour buttons share colorButtonClick, which tells them apart by comparing sender
      // with backColorButton.
      place(backColorButton, settingPage, "背景色", 120, 255, 100).Click += colorButtonClick;
      place(foreColorButton, settingPage, "文字色", 230, 255, 100).Click += colorButtonClick;
      tabControl.TabPages.Add(textPage);
      tabControl.TabPages.Add(settingPage);
      tabControl.Dock = DockStyle.Fill;
      Controls.Add(tabControl);
      // The FlowLayoutPanel lays its children out left to right, so the zero coordinates passed to
      // place below carry no meaning.
      FlowLayoutPanel panel = new FlowLayoutPanel();
      panel.Dock = DockStyle.Top;
      panel.Height = 32;
      place(convertButton, panel, "変換", 0, 0, 80).Click += convertButtonClick;
      place(saveButton, panel, "保存", 0, 0, 80).Click += saveButtonClick;
      place(progressBar, panel, "", 0, 0, 300);
      // The panel is added after the Fill tab control, so it docks first and takes the top strip,
      // and the tabs fill the rest.
      Controls.Add(panel);
      // Without this flag, ReportProgress from textOpe would throw InvalidOperationException.
      worker.WorkerReportsProgress = true;
      worker.DoWork += workerDoWork;
      worker.ProgressChanged += workerProgressChanged;
      worker.RunWorkerCompleted += workerRunWorkerCompleted;
      // Gives textOpe the form for error messages and the worker for progress reports.
      textOpe.setMainForm(this);
      textOpe.setBackgroundWorker(worker);
      Load += mainFormLoad;
      FormClosing += mainFormClosing;
    }

    /// <summary>
    /// Sets text, position and width, adds the control to parent and returns it as its own type, so
    /// callers can chain .Name or .Click.
    /// </summary>
    private T place<T>(T ctrl, Control parent, string text, int x, int y, int width) where T : Control
    {
      ctrl.Text = text;
      ctrl.Location = new Point(x, y);
      ctrl.Width = width;
      parent.Controls.Add(ctrl);
      return ctrl;
    }

    public static void println(string str)
    {
      Console.WriteLine(str);
    }

    public static void tprint(string str)
    {
      mainForm.resultBox.AppendText(str);
    }

    public static void tprintln(string str)
    {
      tprint(str + "\r\n");
    }

    // Called on the worker thread, so the paths are only kept here and shown when the work ends.
    public void setErrorMessage(string str)
    {
      errMsgSB.Append(str);
    }

    private void mainFormLoad(object sender, EventArgs e)
    {
      propOpe.readPropertyInfo(settingPage, resultBox);
    }

    private void mainFormClosing(object sender, FormClosingEventArgs e)
    {
      propOpe.savePropertyInfo(settingPage, resultBox);
    }

    private void fontButtonClick(object sender, EventArgs e)
    {
      FontDialog dialog = new FontDialog();
      // The dialog opens at the current font; cancelling leaves the box unchanged.
      dialog.Font = resultBox.Font;
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        resultBox.Font = dialog.Font;
      }
    }

    private void colorButtonClick(object sender, EventArgs e)
    {
      bool back = sender == backColorButton;
      ColorDialog dialog = new ColorDialog();
      dialog.Color = back ? resultBox.BackColor : resultBox.ForeColor;
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        if (back)
        {
          resultBox.BackColor = dialog.Color;
        }
        else
        {
          resultBox.ForeColor = dialog.Color;
        }
      }
    }

    private void convertButtonClick(object sender, EventArgs e)
    {
      // A second click during a run is ignored; RunWorkerAsync would throw while the worker is
      // busy.
      if (worker.IsBusy)
      {
        return;
      }
      dicList = new List<string[]> { new string[] { pathBoxes[0].Text, encCombos[0].Text } };
      docList = new List<string[]> { new string[] { pathBoxes[1].Text, encCombos[1].Text } };
      // Exactly one radio is checked, so setDisplayStyle receives that radio's index once.
      for (int i = 0; i < styleRadios.Length; i++)
      {
        if (styleRadios[i].Checked)
        {
          textOpe.setDisplayStyle(i);
        }
      }
      textOpe.setNumberFlag(numberCheck.Checked);
      // Cleared so paths from an earlier run are not reported again.
      errMsgSB.Clear();
      worker.RunWorkerAsync();
    }

    private void workerDoWork(object sender, DoWorkEventArgs e)
    {
      textOpe.setDoWorkEventArgs(e);
      // The files must be read before convertKataToKanji runs.
      textOpe.readDicAndDoc(dicList, docList);
      textOpe.convertKataToKanji();
    }

    private void workerProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // Runs on the UI thread; a percentage outside 0..100 would make the ProgressBar throw
      // ArgumentOutOfRangeException.
      progressBar.Value = e.ProgressPercentage;
    }

    private void workerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // Raised on the UI thread, so the worker's buffer and error text are moved into controls
      // here, even when a file was missing.
      progressBar.Value = 100;
      resultBox.Text = textOpe.getGlbBuffer().ToString();
      tabControl.SelectedTab = textPage;
      if (errMsgSB.Length > 0)
      {
        // errMsgSB holds one path per line, each ending in CRLF.
        MessageBox.Show("次のファイルが在りません。\r\n" + errMsgSB, "読込エラー");
      }
    }

    private void saveButtonClick(object sender, EventArgs e)
    {
      // Saves whatever the box holds now, including hand edits made after conversion.
      textOpe.saveText(resultBox.Text, pathBoxes[2].Text, encCombos[2].Text);
    }
  }
}
