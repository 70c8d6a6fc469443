/*
 * Loads a count-prefixed binary file of zones, schedule entries and a battle limit into a Domain,
 * shows them in two list boxes, lets the user edit zone level and money and add, change or remove
 * schedule entries, and writes the same layout back to the opened file. The domain and filename
 * fields are set by open_Click and read by the other handlers. Each list box item index matches
 * the position of its entry in the Domain lists, and the handlers keep the two in step. Three
 * helper methods turn numbers into weekday names and Russian plural endings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Forms;
using Framework.UI.Controls;
using Window = Framework.UI.Controls.Window;
using MessageBox = System.Windows.MessageBox;
namespace DomainDataEditor
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created by open_Click; its zones and tw_shedule lists are indexed in step with
        /// zones_list and tw_shedule_list, so each handler uses a selected list index directly as a
        /// Domain list index.
        /// </summary>
        private Domain domain;
        /// <summary>
        /// Path picked in open_Click; save_Click overwrites this same file, so saving always writes
        /// back to the file opened last.
        /// </summary>
        private string filename;

        public MainWindow()
        {
            InitializeComponent();
        }


        private void open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();

                // Cancelling the dialog returns before anything is cleared, so the current file
                // and UI stay as they were.
                if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                // The UI is reset before the file is read, so a failed read leaves empty lists and
                // the save button disabled until a file is read through.
                zones_list.Items.Clear();
                tw_shedule_list.Items.Clear();

                zone_lvl.IsEnabled = false;
                zone_cost.IsEnabled = false;
                zone_neighbours.IsEnabled = false;
                zone_edit.IsEnabled = false;

                zone_id.Clear();
                zone_lvl.Clear();
                zone_cost.Clear();

                // Schedule input is enabled at once, while the zone fields wait for a zone to be
                // selected in zones_list_SelectionChanged.
                dayofweek.IsEnabled = true;
                hour.IsEnabled = true;
                minute.IsEnabled = true;
                add_tw.IsEnabled = true;

                save.IsEnabled = false;

                filename = ofd.FileName;

                // The new Domain replaces the old one before reading starts; if reading fails
                // partway, it holds only the entries read up to that point.
                domain = new Domain();

                // The file is a sequence of little-endian 32-bit ints in fixed order: zone count,
                // then per zone ID, level, money, neighbour count and that many neighbour IDs;
                // then schedule count and per entry day, hour and minute; then the battle limit.
                // One zone with two neighbours and no schedule entries takes 4 + 16 + 8 + 4 + 4 =
                // 36 bytes.
                using (BinaryReader reader = new BinaryReader(File.OpenRead(filename)))
                {
                    
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        Zone zone = new Zone();

                        zone.ID = reader.ReadInt32();
                        zone.Level = reader.ReadInt32();
                        zone.Money = reader.ReadInt32();

                        // The stored neighbour count sizes the array, so a zone with zero
                        // neighbours gets an empty array, not null, and later Length uses still
                        // work.
                        zone.Neighbours = new int[reader.ReadInt32()];
                        for (int j = 0; j < zone.Neighbours.Length; j++)
                            zone.Neighbours[j] = reader.ReadInt32();

                        domain.zones.Add(zone);
                        // Label is ID then level with the "ур." suffix, e.g. zone 7 at level 3
                        // shows as "7 (3 ур.)"; zone_edit_Click rebuilds it in the same form.
                        zones_list.Items.Add(String.Format("{0} ({1} ур.)", zone.ID, zone.Level));
                    }

                    count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        TW tw = new TW();

                        tw.Day = reader.ReadInt32();
                        tw.Hour = reader.ReadInt32();
                        tw.Minute = reader.ReadInt32();

                        domain.tw_shedule.Add(tw);
                        // Combines the day name with declined hour and minute words; e.g. day 1,
                        // hour 21, minute 5 gives "Понедельник — в 21 час 5 минут", since 21 ends
                        // in 1 and 5 falls to the third form.
                        tw_shedule_list.Items.Add(String.Format("{0} — в {1} {2} {3} {4}",
                            DayOfWeekByInt(tw.Day),
                            tw.Hour, getNumEnding(tw.Hour, new string[] { "час", "часа", "часов" }),
                            tw.Minute, getNumEnding(tw.Minute, new string[] { "минуту", "минуты", "минут" })
                            ));
                    }

                    // The battle limit is the last int read; any bytes after it are ignored.
                    domain.battles_max = reader.ReadInt32();
                }

                tw_shedule_list.IsEnabled = true;
                save.IsEnabled = true;
                max_battles.IsEnabled = true;

                // save_Click writes back the text of this box, not domain.battles_max, so a
                // changed limit only reaches the file on save.
                max_battles.Text = domain.battles_max.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, including a file shorter than its counts require (BinaryReader
                // throws EndOfStreamException), is shown here as a message box.
                MessageBox.Show(ex.Message, "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Maps a stored day number to a Russian weekday name, with 0 as Sunday and 1 to 6 as
        /// Monday to Saturday; any other number gives "Неизвестно".
        /// </summary>
        public string DayOfWeekByInt(int value)
        {
            switch (value)
            {
                case 1: return "Понедельник";
                case 2: return "Вторник";
                case 3: return "Среда";
                case 4: return "Четверг";
                case 5: return "Пятница";
                case 6: return "Суббота";
                case 0: return "Воскресенье";
                default: return "Неизвестно";
            }
        }

        /// <summary>
        /// Inverse of DayOfWeekByInt for the seven weekday names, matched on exact text from the
        /// dayofweek control; any other text, including "Неизвестно", gives -1.
        /// </summary>
        public int IntByDayOfWeek(string value)
        {
            switch (value)
            {
                case "Понедельник": return 1;
                case "Вторник": return 2;
                case "Среда": return 3;
                case "Четверг": return 4;
                case "Пятница": return 5;
                case "Суббота": return 6;
                case "Воскресенье": return 0;
                default: return -1;
            }
        }

        /// <summary>
        /// Picks a Russian plural form from a three-element array using the last two digits: 11 to
        /// 19 use [2]; otherwise a last digit of 1 uses [0], 2 to 4 use [1], anything else [2].
        /// E.g. 112 becomes 12 and gives [2], 23 gives [1], 101 gives [0]. Negative numbers fall to
        /// [2] because the C# remainder keeps the sign.
        /// </summary>
        public string getNumEnding(int number, string[] endingArray)
        {
            number = number % 100;
            string @return;

            if (number >= 11 && number <= 19)
                @return = endingArray[2];

            else
                switch (number % 10)
                {
                    case 1: @return = endingArray[0]; break;
                    case 2:
                    case 3:
                    case 4: @return = endingArray[1]; break;
                    default: @return = endingArray[2]; break;
                }

            return @return;
        }

        /// <summary>
        /// Fills the zone editor from the Domain entry at the selected index. The neighbour list is
        /// cleared first in both branches, so it never keeps a previous zone's neighbours; index -1
        /// means nothing is selected, as after the items are cleared.
        /// </summary>
        private void zones_list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            zone_neighbours.Items.Clear();

            if (zones_list.SelectedIndex == -1)
            {
                zone_lvl.IsEnabled = false;
                zone_cost.IsEnabled = false;
                zone_neighbours.IsEnabled = false;
                zone_edit.IsEnabled = false;

                zone_id.Clear();
                zone_lvl.Clear();
                zone_cost.Clear();
            }
            else
            {
                zone_lvl.IsEnabled = true;
                zone_cost.IsEnabled = true;
                zone_neighbours.IsEnabled = true;
                zone_edit.IsEnabled = true;

                zone_id.Text = domain.zones[zones_list.SelectedIndex].ID.ToString();
                zone_lvl.Text = domain.zones[zones_list.SelectedIndex].Level.ToString();
                zone_cost.Text = domain.zones[zones_list.SelectedIndex].Money.ToString();

                // Neighbour IDs are added as ints, so go_to_territory_Click can turn SelectedItem
                // back into an int with Convert.ToInt32.
                for (int i = 0; i < domain.zones[zones_list.SelectedIndex].Neighbours.Length; i++)
                    zone_neighbours.Items.Add(domain.zones[zones_list.SelectedIndex].Neighbours[i]);
            }
        }

        /// <summary>
        /// Writes the edited level and money into the selected zone and rebuilds that zone's label
        /// in the same form open_Click uses.
        /// </summary>
        private void zone_edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int selected_index = zones_list.SelectedIndex;
                if (selected_index == -1) return;

                // Convert.ToInt32 throws on text that is not a number; both fields are converted
                // before either is stored, so when the catch shows the message the zone keeps its
                // old level and money.
                int _level = Convert.ToInt32(zone_lvl.Text);
                int _money = Convert.ToInt32(zone_cost.Text);
                domain.zones[zones_list.SelectedIndex].Level = _level;
                domain.zones[zones_list.SelectedIndex].Money = _money;
                zones_list.Items[zones_list.SelectedIndex] = String.Format("{0} ({1} ур.)",
                    domain.zones[zones_list.SelectedIndex].ID, zone_lvl.Text);
                // Re-selects the index saved before the label was replaced, so the same zone stays
                // selected in the list.
                zones_list.SelectedIndex = selected_index;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks the day, then the hour, then the minute, stopping at the first failure with a
        /// message; only a fully valid entry is appended, to both the Domain schedule and the list,
        /// keeping their indices aligned.
        /// </summary>
        private void add_tw_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dayofweek.Text == string.Empty)
                {
                    MessageBox.Show("Необходимо выбрать день недели.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // int.TryParse returns false on non-numeric text instead of throwing; the 0 to 23
                // and 0 to 59 range checks below then run on the parsed values.
                int _hour; if (!int.TryParse(hour.Text, out _hour))
                {
                    MessageBox.Show("Поле \"Час\" может содержать только цифры.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                int _minute; if (!int.TryParse(minute.Text, out _minute))
                {
                    MessageBox.Show("Поле \"Минута\" может содержать только цифры.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (_hour < 0 || _hour > 23)
                {
                    MessageBox.Show("Значение поля \"Час\" должно быть в диапазоне от 0 до 23.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (_minute < 0 || _minute > 59)
                {
                    MessageBox.Show("Значение поля \"Минута\" должно быть в диапазоне от 0 до 59.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                TW tw = new TW();
                // The day is stored as the number IntByDayOfWeek returns for the chosen weekday
                // name.
                tw.Day = IntByDayOfWeek(dayofweek.Text);
                tw.Hour = _hour;
                tw.Minute = _minute;

                domain.tw_shedule.Add(tw);
                tw_shedule_list.Items.Add(String.Format("{0} — в {1} {2} {3} {4}",
                            DayOfWeekByInt(tw.Day),
                            tw.Hour, getNumEnding(tw.Hour, new string[] { "час", "часа", "часов" }),
                            tw.Minute, getNumEnding(tw.Minute, new string[] { "минуту", "минуты", "минут" })
                            ));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the selected entry into the input fields so edit_tw_Click can change it; with no
        /// selection the fields are blanked and the delete and edit buttons are disabled.
        /// </summary>
        private void tw_shedule_list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tw_shedule_list.SelectedIndex == -1)
            {
                dayofweek.Text = "";
                hour.Text = "";
                minute.Text = "";

                delete_tw.IsEnabled = false;
                edit_tw.IsEnabled = false;
            }
            else
            {
                // Shows the name DayOfWeekByInt gives, which IntByDayOfWeek maps back to the same
                // number when the entry is edited.
                dayofweek.Text = DayOfWeekByInt(domain.tw_shedule[tw_shedule_list.SelectedIndex].Day);
                hour.Text = domain.tw_shedule[tw_shedule_list.SelectedIndex].Hour.ToString();
                minute.Text = domain.tw_shedule[tw_shedule_list.SelectedIndex].Minute.ToString();

                delete_tw.IsEnabled = true;
                edit_tw.IsEnabled = true;
            }
        }

        /// <summary>
        /// Removes the selected entry from the Domain first and from the list second; both calls
        /// read SelectedIndex, and removing the list item first would change the selection before
        /// the Domain entry was removed.
        /// </summary>
        private void delete_tw_Click(object sender, RoutedEventArgs e)
        {
            if (tw_shedule_list.SelectedIndex == -1) return;

            domain.tw_shedule.RemoveAt(tw_shedule_list.SelectedIndex);
            tw_shedule_list.Items.RemoveAt(tw_shedule_list.SelectedIndex);
        }

        /// <summary>
        /// Applies the same checks as add_tw_Click, but overwrites the selected entry in place
        /// instead of appending, keeping its position in both lists.
        /// </summary>
        private void edit_tw_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int selected_index = tw_shedule_list.SelectedIndex;
                if (selected_index == -1) return;

                if (dayofweek.Text == string.Empty)
                {
                    MessageBox.Show("Необходимо выбрать день недели.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                int _hour; if (!int.TryParse(hour.Text, out _hour))
                {
                    MessageBox.Show("Поле \"Час\" может содержать только цифры.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                int _minute; if (!int.TryParse(minute.Text, out _minute))
                {
                    MessageBox.Show("Поле \"Минута\" может содержать только цифры.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (_hour < 0 || _hour > 23)
                {
                    MessageBox.Show("Значение поля \"Час\" должно быть в диапазоне от 0 до 23.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (_minute < 0 || _minute > 59)
                {
                    MessageBox.Show("Значение поля \"Минута\" должно быть в диапазоне от 0 до 59.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The Domain entry is updated before the label is rebuilt, because the new label
                // is formatted from these stored values.
                domain.tw_shedule[tw_shedule_list.SelectedIndex].Day = IntByDayOfWeek(dayofweek.Text);
                domain.tw_shedule[tw_shedule_list.SelectedIndex].Hour = _hour;
                domain.tw_shedule[tw_shedule_list.SelectedIndex].Minute = _minute;

                tw_shedule_list.Items[tw_shedule_list.SelectedIndex] =
                                                String.Format("{0} — в {1} {2} {3} {4}",
                                                DayOfWeekByInt(domain.tw_shedule[tw_shedule_list.SelectedIndex].Day),
                                                domain.tw_shedule[tw_shedule_list.SelectedIndex].Hour, getNumEnding(domain.tw_shedule[tw_shedule_list.SelectedIndex].Hour, new string[] { "час", "часа", "часов" }),
                                                domain.tw_shedule[tw_shedule_list.SelectedIndex].Minute, getNumEnding(domain.tw_shedule[tw_shedule_list.SelectedIndex].Minute, new string[] { "минуту", "минуты", "минут" })
                                                );

                // Restores the index saved at the start, so the edited entry stays selected after
                // its item is replaced.
                tw_shedule_list.SelectedIndex = selected_index;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Parses the battle limit before opening the file, so bad input leaves the file untouched;
        /// then writes the Domain in the layout open_Click reads, with the parsed text box value as
        /// the final int.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            int _battles_max; if (!int.TryParse(max_battles.Text, out _battles_max))
            {
                MessageBox.Show("Поле \"Максимальное количество сражений\" может содержать только цифры.", "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // FileMode.Create truncates an existing file, so the whole layout is rewritten
                // from the Domain on each save.
                using (BinaryWriter writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
                {
                    // Each count is written before its items, matching the count-prefixed reads in
                    // open_Click; the two methods must keep the same field order for a saved file
                    // to load again.
                    writer.Write(domain.zones.Count);
                    for (int i = 0; i < domain.zones.Count; i++)
                    {
                        writer.Write(domain.zones[i].ID);
                        writer.Write(domain.zones[i].Level);
                        writer.Write(domain.zones[i].Money);

                        writer.Write(domain.zones[i].Neighbours.Length);
                        for (int j = 0; j < domain.zones[i].Neighbours.Length; j++)
                        {
                            writer.Write(domain.zones[i].Neighbours[j]);
                        }
                    }

                    writer.Write(domain.tw_shedule.Count);
                    for (int i = 0; i < domain.tw_shedule.Count; i++)
                    {
                        writer.Write(domain.tw_shedule[i].Day);
                        writer.Write(domain.tw_shedule[i].Hour);
                        writer.Write(domain.tw_shedule[i].Minute);
                    }

                    writer.Write(_battles_max);

                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "DomainDataEditor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The jump button is enabled only while a neighbour ID is selected.
        /// </summary>
        private void zone_neighbours_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (zone_neighbours.SelectedIndex == -1)
                go_to_territory.IsEnabled = false;
            else
                go_to_territory.IsEnabled = true;
        }

        /// <summary>
        /// Selects the first zone whose ID equals the selected neighbour ID, which reloads the zone
        /// editor through zones_list_SelectionChanged; if no zone has that ID, nothing changes.
        /// </summary>
        private void go_to_territory_Click(object sender, RoutedEventArgs e)
        {
            if (zone_neighbours.SelectedIndex == -1) return;

            int needle = Convert.ToInt32(zone_neighbours.SelectedItem);

            for (int i = 0; i < domain.zones.Count; i++)
                if (domain.zones[i].ID == needle)
                {
                    zones_list.SelectedIndex = i;
                    return;
                }
        }
    }
}
