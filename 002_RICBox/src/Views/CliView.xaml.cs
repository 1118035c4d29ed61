/*
 * Code-behind for a command-line window. Enter echoes the typed line and sends it to the view
 * model's InterpretCommand, each LastOutput change is appended to the output box, and Up/Down walk
 * CommandHistory. The PropertyChanged subscription is made on Loaded and removed on Closing, so
 * output flows only while the window is open.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using AdonisUI.Controls;
using RICBox.ViewModels;
using Stylet;

namespace RICBox.Views
{
    public partial class CliView : AdonisWindow
    {
        /// <summary>
        /// Counts how many steps back into CommandHistory the user has browsed: 0 means not
        /// browsing, and n selects entry Size - n. With Size 3, Up gives indexes 2, 1 and 0, a
        /// fourth Up is ignored, and Down back to 0 empties the input.
        /// </summary>
        private int _upDownArrowCounter;
        /// <summary>
        /// Read from DataContext on each access; it is null when DataContext is not a CliViewModel.
        /// </summary>
        public CliViewModel ViewModel => DataContext as CliViewModel;

        public CliView()
        {
            InitializeComponent();

            Loaded += CliView_Loaded;
            Closing += CliView_Closing;
        }

        private void CliView_Loaded(object sender, RoutedEventArgs e)
        {
            UserInputTextBox.Focus();
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void CliView_Closing(object sender, CancelEventArgs e)
        {
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CliViewModel.LastOutput))
            {
                // Trailing CR/LF are trimmed because each echoed command line already begins with
                // a newline.
                OutputTextBox.AppendText(ViewModel.LastOutput.TrimEnd('\r', '\n'));
                OutputTextBox.ScrollToEnd();
            }
        }

        private async void UserInputTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var command = UserInputTextBox.Text;

                // Exact, case-insensitive match. "clear" is handled here and never sent to
                // InterpretCommand, and LastOutput is reset too.
                if (command.Equals("clear", StringComparison.OrdinalIgnoreCase))
                {
                    UserInputTextBox.Clear();
                    OutputTextBox.Clear();
                    ViewModel.LastOutput = string.Empty;
                }
                else
                {
                    OutputTextBox.AppendText($"{Environment.NewLine}> {command}{Environment.NewLine}");

                    UserInputTextBox.Clear();
                    // Submitting restarts history browsing from the newest entry.
                    _upDownArrowCounter = 0;
                    await ViewModel.InterpretCommand(command);
                }
            }
            else if (e.Key == Key.Up)
            {
                if (!ViewModel.CommandHistory.IsEmpty &&
                    _upDownArrowCounter >= 0 && 
                    _upDownArrowCounter < ViewModel.CommandHistory.Size)
                {
                    _upDownArrowCounter++;
                    UserInputTextBox.Text = ViewModel.CommandHistory[ViewModel.CommandHistory.Size - _upDownArrowCounter];
                    UserInputTextBox.CaretIndex = UserInputTextBox.Text.Length;
                }
            }
            else if (e.Key == Key.Down)
            {
                if (!ViewModel.CommandHistory.IsEmpty && 
                    _upDownArrowCounter > 0 &&
                    _upDownArrowCounter <= ViewModel.CommandHistory.Size)
                {
                    _upDownArrowCounter--;
                    if (_upDownArrowCounter == 0)
                    {
                        _upDownArrowCounter = 0;
                        UserInputTextBox.Text = string.Empty;
                    }
                    else
                    {
                        UserInputTextBox.Text = ViewModel.CommandHistory[ViewModel.CommandHistory.Size - _upDownArrowCounter];
                        UserInputTextBox.CaretIndex = UserInputTextBox.Text.Length;
                    }
                }
            }
        }
    }
}
