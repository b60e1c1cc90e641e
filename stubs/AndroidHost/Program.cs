// Stand-in for Android and the screen: launches MainActivity with an Intent whose "param" extra is
// the first command-line argument, then passes the user's touches, typed as commands, to the
// page shown and prints what that page shows. An empty line ends it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AlnoRo.Droid;
using Android.Content;
using Xamarin.Forms;

namespace AndroidHost
{
    class Program
    {
        static void Main(string[] args)
        {
            // On a phone the app's data folder is always there.
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            Intent intent = new Intent();
            if (args.Length > 0)
                intent.PutExtra("param", args[0]);
            new MainActivity().Launch(intent);
            Console.WriteLine("Commands: type <placeholder> <text> | tap <text> | item <group> <row> | back | show; an empty line quits.");
            string line = "show";
            do
            {
                string[] words = line.Split(new[] { ' ' }, 3);
                Page page = Current();
                try
                {
                    switch (words[0])
                    {
                        case "type": All(page).OfType<Entry>().First(e => e.Placeholder == words[1]).Text = words.Length > 2 ? words[2] : ""; break;
                        case "tap": Tap(page, string.Join(" ", words.Skip(1))); break;
                        // Passes null as the cell, whereas a tap on a phone passes the tapped
                        // cell.
                        case "item": All(page).OfType<ListView>().First().NotifyRowTapped(int.Parse(words[1]), int.Parse(words[2]), null); break;
                        // When nothing handles the press, nothing happens here; on Android an
                        // unhandled back press finishes the activity.
                        case "back": Application.Current.MainPage.SendBackButtonPressed(); break;
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
                {
                    Console.WriteLine("Nothing to do for: " + line);
                }
                Thread.Sleep(1000);
                Print(Current());
            }
            while (!string.IsNullOrEmpty(line = Console.ReadLine()));
        }

        static Page Current()
        {
            Page page = Application.Current.MainPage;
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        static IEnumerable<Element> All(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));
        }

        static void Tap(Page page, string text)
        {
            Button button = All(page).OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button != null)
            {
                button.SendClicked();
                return;
            }
            View view = All(page).OfType<View>().First(v => v.GestureRecognizers.Any() && All(v).OfType<Label>().Any(l => l.Text == text));
            foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        }

        static void Print(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Page page: Console.WriteLine("== " + page.Title + " =="); break;
                case Label label: Console.WriteLine("  " + (label.Text ?? label.FormattedText?.ToString())); break;
                case Entry entry: Console.WriteLine("  [" + entry.Placeholder + "] " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)); break;
                case Button button: Console.WriteLine("  <" + button.Text + ">"); break;
                case ListView list:
                    int group = 0;
                    string name = ((Binding)list.GroupDisplayBinding).Path;
                    foreach (IEnumerable items in list.ItemsSource ?? new object[0])
                    {
                        Console.WriteLine("  " + group++ + " " + items.GetType().GetProperty(name).GetValue(items));
                        int row = 0;
                        foreach (object item in items)
                        {
                            TextCell cell = (TextCell)list.ItemTemplate.CreateContent();
                            cell.BindingContext = item;
                            Console.WriteLine("    " + row++ + " " + cell.Text + " | " + cell.Detail);
                        }
                    }
                    break;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Print(child);
        }
    }
}
