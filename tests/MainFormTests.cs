/*
 * xUnit tests that drive MainForm through its public controls, its worker and textOpe. Each test
 * moves the current directory into a fresh temporary folder, so all file names are relative, and
 * Dispose moves it back. The tests check that settings persist across a close and reopen, that
 * conversion output matches each display style, that a missing dictionary is reported, that
 * reading progress caps at 100, and that saved text uses the chosen encoding.
 */
namespace KanaToKanjiA
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.IO;
  using System.Text;
  using System.Threading;
  using System.Windows.Forms;
  using Xunit;

  // Every test runs in its own folder, where an empty PropetyListFile.txt keeps Load from
  // showing its message box.
  public class MainFormTests : IDisposable
  {
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the directory from
    /// before the switch.
    /// </summary>
    private string oldDir = Directory.GetCurrentDirectory();

    public MainFormTests()
    {
      string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(dir);
      Directory.SetCurrentDirectory(dir);
      File.WriteAllText("PropetyListFile.txt", "");
    }

    public void Dispose()
    {
      Directory.SetCurrentDirectory(oldDir);
    }

    private MainForm openForm()
    {
      MainForm form = new MainForm();
      // Show raises Load, which reads the saved settings.
      form.Show();
      return form;
    }

    private void writeFiles()
    {
      // The dictionary holds tab-separated pairs in UTF-8; the document is Shift_JIS, so the tests
      // pick combo index 1 for it.
      File.WriteAllText("dic.txt", "カタカナ\t片仮名\r\nテスト\t試験\r\n", Encoding.UTF8);
      File.WriteAllText("doc.txt", "漢字とカタカナとひらがな。\r\n\r\nカタカナテストとメモリ・カード。\r\n",
        Encoding.GetEncoding("shift_jis"));
    }

    [Fact]
    public void settingsComeBackAfterClosing()
    {
      MainForm form = openForm();
      form.pathBoxes[0].Text = "dic.txt";
      form.encCombos[1].SelectedIndex = 2;
      form.styleRadios[1].Checked = true;
      form.numberCheck.Checked = true;
      form.resultBox.Font = new Font(form.resultBox.Font.FontFamily, 12, FontStyle.Bold);
      form.resultBox.BackColor = Color.FromArgb(255, 250, 240, 200);
      form.resultBox.ForeColor = Color.FromArgb(255, 0, 0, 128);
      // Close raises FormClosing, which saves; the form opened next loads those values.
      form.Close();
      form = openForm();
      Assert.Equal("dic.txt", form.pathBoxes[0].Text);
      // Combo index 2 is euc-jp.
      Assert.Equal("euc-jp", form.encCombos[1].Text);
      Assert.True(form.styleRadios[1].Checked);
      // Confirms that restoring style 1 also unchecks the default style 0.
      Assert.False(form.styleRadios[0].Checked);
      Assert.True(form.numberCheck.Checked);
      Assert.Equal(12f, form.resultBox.Font.Size);
      Assert.Equal(FontStyle.Bold, form.resultBox.Font.Style);
      Assert.Equal(Color.FromArgb(255, 250, 240, 200), form.resultBox.BackColor);
      Assert.Equal(Color.FromArgb(255, 0, 0, 128), form.resultBox.ForeColor);
      form.Dispose();
    }

    /// <summary>
    /// In all three styles the empty document line is kept, the first line converts and the third
    /// line comes out unchanged.
    /// </summary>
    [Theory]
    [InlineData(0, "漢字とカタカナとひらがな。\r\n\r\n漢字と片仮名とひらがな。\r\n\r\n"
      + "カタカナテストとメモリ・カード。\r\n\r\nカタカナテストとメモリ・カード。\r\n")]
    [InlineData(1, "漢字とカタカナとひらがな。\t漢字と片仮名とひらがな。\r\n\r\n"
      + "カタカナテストとメモリ・カード。\tカタカナテストとメモリ・カード。\r\n")]
    [InlineData(2, "漢字と片仮名とひらがな。\r\n\r\nカタカナテストとメモリ・カード。\r\n")]
    public void convertShowsEachDisplayStyle(int style, string expected)
    {
      writeFiles();
      MainForm form = openForm();
      form.pathBoxes[0].Text = "dic.txt";
      form.pathBoxes[1].Text = "doc.txt";
      form.encCombos[1].SelectedIndex = 1;
      form.styleRadios[style].Checked = true;
      bool done = false;
      form.worker.RunWorkerCompleted += (s, e) => done = true;
      form.convertButton.PerformClick();
      // The second click hits the IsBusy guard, so only one run happens.
      form.convertButton.PerformClick();
      // Polls for up to about 10 s (2000 × 5 ms), pumping messages so the completion handler can
      // run on this thread.
      for (int i = 0; i < 2000 && !done; i++)
      {
        Application.DoEvents();
        Thread.Sleep(5);
      }
      Assert.True(done);
      Assert.Equal(expected, form.resultBox.Text);
      form.Dispose();
    }

    [Fact]
    public void missingDictionaryIsReportedAndDocumentStillRead()
    {
      writeFiles();
      // The form is never shown, so Load does not run; the textOpe calls run on the test thread
      // without the worker.
      MainForm form = new MainForm();
      form.textOpe.setDisplayStyle(2);
      form.textOpe.readDicAndDoc(new List<string[]> { new string[] { "nodic.txt", "utf-8" } },
        new List<string[]> { new string[] { "doc.txt", "shift_jis" } });
      form.textOpe.convertKataToKanji();
      // With no dictionary, style 2 output equals the document text.
      Assert.Equal("nodic.txt\r\n", form.errMsgSB.ToString());
      Assert.Equal("漢字とカタカナとひらがな。\r\n\r\nカタカナテストとメモリ・カード。\r\n",
        form.textOpe.getGlbBuffer().ToString());
      form.Dispose();
    }

    [Fact]
    public void readingProgressNeverPasses100()
    {
      // 100001 lines, one past 100000, check that every line is returned and that the highest
      // reported percentage is exactly 100.
      File.WriteAllText("long.txt", new StringBuilder().Insert(0, "カ\n", 100001).ToString());
      MainForm form = new MainForm();
      int max = 0;
      form.worker.ProgressChanged += (s, e) => max = Math.Max(max, e.ProgressPercentage);
      Assert.Equal(100001, form.textOpe.getLines("long.txt", "utf-8").Length);
      Assert.Equal(100, max);
      form.Dispose();
    }

    [Fact]
    public void saveWritesResultInChosenEncoding()
    {
      MainForm form = openForm();
      form.resultBox.Text = "漢字と片仮名\r\nカタカナ\r\n";
      form.pathBoxes[2].Text = "out.txt";
      // Index 1 is shift_jis, so decoding the saved bytes as Shift_JIS must reproduce the box
      // text.
      form.encCombos[2].SelectedIndex = 1;
      form.saveButton.PerformClick();
      Assert.Equal(form.resultBox.Text, Encoding.GetEncoding("shift_jis").GetString(File.ReadAllBytes("out.txt")));
      form.Dispose();
    }
  }
}
