/*
 * Drives MainForm's handlers against the unit on the port named by P1500_PORT: a write then read
 * round trip, a test command and register reads, and the port closing with the window. Parallel
 * runs are turned off for the assembly, as every test opens the same port.
 */
using System;
using Config;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// These tests talk to the unit's stand-in: run them as the README says, with stubs/p1500-line.sh
// giving P1500_PORT and tests/unit-image.txt, under an X display.
public class MainFormTests
{
    static readonly string Port = Environment.GetEnvironmentVariable("P1500_PORT");

    static MainForm OnUnit()
    {
        // Fails with a readable message when the variable is unset or names no existing path.
        Assert.True(Port != null && System.IO.File.Exists(Port), "P1500_PORT: the unit's stand-in is not running");
        MainForm form = new MainForm();
        // Selection only takes if GetPortName listed the port; the Text check catches one that was
        // not listed.
        form.portName.SelectedItem = Port;
        Assert.Equal(Port, form.portName.Text);
        return form;
    }

    [Fact]
    public void SettingsWrittenToTheUnitReadBackIntoAFreshWindow()
    {
        MainForm written = OnUnit();
        foreach (System.Windows.Forms.ComboBox item in written.items)
        {
            // Picks each box's second-to-last choice; for two-choice boxes that is index 0, the
            // default.
            item.SelectedIndex = item.Items.Count - 2;
        }
        written.write_Click(null, EventArgs.Empty);

        // A new form holds a new DataBase, so matching text can only come from the unit.
        MainForm read = OnUnit();
        read.read_Click(null, EventArgs.Empty);

        for (int i = 0; i < written.items.Length; i++)
        {
            Assert.Equal(written.items[i].Text, read.items[i].Text);
        }
    }

    [Fact]
    public void TestCommandAndTestRegistersGoThroughTheUnit()
    {
        MainForm form = OnUnit();

        form.command.Value = 0x5A;
        form.command_Click(null, EventArgs.Empty);
        form.address.Value = 0x1000;
        form.single_Click(null, EventArgs.Empty);
        // The commanded byte is expected back in test register 0x1000.
        Assert.Equal("5A", form.singleReg.Text);

        form.testReg_Click(null, EventArgs.Empty);
        Assert.Equal("12 34 56 78 9A BC DE F0 01 23 45 67 89 AB CD EF", form.testRegs.Text);
    }

    [Fact]
    public void ClosingTheWindowClosesThePort()
    {
        MainForm form = OnUnit();
        form.single_Click(null, EventArgs.Empty);
        // Reading one register leaves the port open, so the close below has something to close.
        Assert.True(form.serial.port.IsOpen);

        form.Show();
        form.Close();

        Assert.False(form.serial.port.IsOpen);
    }
}
