/*
 * Drives the main installer window: it works out the operating system, checks the driver, settings
 * and printer state, and runs the install steps the user triggers. Init sets the OS and then
 * assigns PrinterSelectionState, which stores the printer type and starts CheckDriverVersion.
 * CheckDriverVersion sets the missing flags, and each flag's setter raises the texts and brushes
 * derived from it. The commands' can-execute observables watch these flags and
 * IsCurrentUrlAvailable, so a successful GetUrlClick is what enables the settings and printer
 * steps. Every step writes to one shared log through AddResult, newest entry first.
 */
using Avalonia.Media;
using PaperCutPrinterInstallation.Interfaces;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.Reactive.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using TextCopy;

namespace PaperCutPrinterInstallation.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Once the hidden click counter reaches this value, CanExecutePlotterEeg turns false and
        /// the plotter command stops accepting clicks.
        /// </summary>
        private const int NumberOfClicksNeededForPlotterMode = 5;
        private int countOfHiddenPlotterClicks = 0;

        private bool isSettingsRegMissing;
        private bool isPrinterMissing;
        private bool isDriverMissing;

        private string currentDriverVersion;

        private string usernameText;
        private string passwordText;
        private string currentReceivedUrl;

        private string printerSelectionState;

        private readonly ICloseable parentCloseable;
        /// <summary>
        /// Selects the branch in every OS switch below. Init assigns it on Linux and macOS;
        /// otherwise it keeps its default value.
        /// </summary>
        private Definitions.OS os;

        private enum PlatformOS
        {
            Linux,
            macOS,
            Windows
        }

        /// <summary>
        /// Set only by SetPlotterModeClick, once the click counter reaches the threshold.
        /// </summary>
        [Reactive] public partial bool IsPlotterMode { get; private set; }

        /// <summary>
        /// True when the runtime is detected as neither Linux nor macOS.
        /// </summary>
        [Reactive] public partial bool IsWindows { get; private set; }

        /// <summary>
        /// Newline-joined copy of Results, rebuilt on every AddResult call so one text control can
        /// show the whole log.
        /// </summary>
        [Reactive] public partial string ResultText { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The commands are wired here, but the OS is not detected until Init runs, so the owner
        /// has to call Init before the install commands are meaningful.
        /// </summary>
        public MainWindowViewModel(ICloseable parentCloseable)
        {
            this.parentCloseable = parentCloseable;
            Results = new ObservableCollection<string>();
            ResultText = string.Empty;
            currentDriverVersion = string.Empty;
            usernameText = string.Empty;
            passwordText = string.Empty;
            currentReceivedUrl = string.Empty;
            printerSelectionState = string.Empty;

            // Each can-execute observable comes from WhenAnyValue, so a button re-enables or
            // disables itself as soon as the properties it watches raise a change.
            OnGetUrlClick = ReactiveCommand.CreateFromTask(GetUrlClick, CanExecuteGetUrl());
            OnCopyUrlClick = ReactiveCommand.CreateFromTask(CopyUrlClick, IsCopyUrlEnabled());
            OnInstallDriverClick = ReactiveCommand.CreateFromTask(InstallDriverClick, CanExecuteInstallDriver());
            OnCreatePrinterClick = ReactiveCommand.CreateFromTask(CreatePrinterClick, CanExecuteCreatePrinter());
            OnInstallSettingsClick = ReactiveCommand.CreateFromTask(InstallSettingsClick, CanExecuteInstallSettings());
            OnSetPlotterModeClick = ReactiveCommand.CreateFromTask(SetPlotterModeClick, CanExecutePlotterEeg());
        }

        #endregion

        #region Public fields



        /// <summary>
        /// The version part and its separator are left out when the informational version is empty.
        /// </summary>
        public string WindowTitle => $"QUAREZO PaperCut Printer Installation{(Version.IsNotNullOrEmpty() ? " - " + Version : string.Empty)} - {Definitions.CpuArchitecture}";


        public string Version
        {
            get
            {
                // Falls back to an empty string when there is no entry assembly or it carries no
                // informational version attribute.
                return Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;
            }
        }

        public string UsernameText
        {
            get => usernameText;
            set
            {
                // HasUsernameAndPassword is computed, so it has to be raised by hand for
                // CanExecuteGetUrl to re-evaluate. PasswordText does the same.
                this.RaiseAndSetIfChanged(ref usernameText, value);
                this.RaisePropertyChanged(nameof(HasUsernameAndPassword));
            }
        }

        public string PasswordText
        {
            get => passwordText;
            set
            {
                this.RaiseAndSetIfChanged(ref passwordText, value);
                this.RaisePropertyChanged(nameof(HasUsernameAndPassword));
            }
        }

        /// <summary>
        /// True only when both are non-empty. Whitespace-only input still counts.
        /// </summary>
        public bool HasUsernameAndPassword
        {
            get
            {
                if (this.UsernameText?.Length > 0 && this.PasswordText?.Length > 0) return true;
                return false;
            }
        }

        /// <summary>
        /// The setter raises no change for this property itself, only for IsCurrentUrlAvailable,
        /// which is what the copy, settings and printer commands observe.
        /// </summary>
        public string CurrentReceivedUrl
        {
            get => currentReceivedUrl;
            set
            {
                currentReceivedUrl = value;
                this.RaisePropertyChanged(nameof(IsCurrentUrlAvailable));
            }
        }

        /// <summary>
        /// An empty or whitespace-only URL counts as unavailable.
        /// </summary>
        public bool IsCurrentUrlAvailable
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CurrentReceivedUrl))
                {
                    return true;
                }
                return false;
            }
        }

        public int CountOfHiddenPlotterClicks
        {
            get => countOfHiddenPlotterClicks;
            set => this.RaiseAndSetIfChanged(ref countOfHiddenPlotterClicks, value);
        }

        public bool IsSettingsRegMissing
        {
            get => isSettingsRegMissing;
            set
            {
                this.RaiseAndSetIfChanged(ref isSettingsRegMissing, value);
                this.RaisePropertyChanged(nameof(SettingsInstallStateText));
                this.RaisePropertyChanged(nameof(SettingsInstallColor));
            }
        }

        public bool IsPrinterMissing
        {
            get => isPrinterMissing;
            set
            {
                this.RaiseAndSetIfChanged(ref isPrinterMissing, value);
                this.RaisePropertyChanged(nameof(PrinterCreationStateText));
                this.RaisePropertyChanged(nameof(PrinterInstallColor));
            }
        }

        public bool IsDriverMissing
        {
            get => isDriverMissing;
            set
            {
                this.RaiseAndSetIfChanged(ref isDriverMissing, value);
                this.RaisePropertyChanged(nameof(DriverInstallStateText));
                this.RaisePropertyChanged(nameof(DriverInstallColor));
            }
        }

        /// <summary>
        /// Compares the installed driver's major.minor with the package's version. It is always
        /// true on Linux. Example: installed "5.2" against package 5.3 gives equal majors, and
        /// minor 3 &gt; 2, so it returns false. Package 6.0 against "5.9" fails on the major alone.
        /// </summary>
        public bool IsCurrentDriverVersionInstalled
        {
            get
            {
                if (os != Definitions.OS.Linux)
                {
                    // Split on an empty string yields one empty part, which fails to parse. That
                    // falls back to MaxDriverVersionPart, so an unknown version counts as current
                    // unless a package part exceeds that value.
                    var currentDriverMajor = CurrentDriverVersion.Split(".").FirstOrDefault();

                    var currentDriverMajorParsedSuccessfully =
                        int.TryParse(currentDriverMajor, out var currentDriverMajorParsed);

                    if (!currentDriverMajorParsedSuccessfully)
                    {
                        currentDriverMajorParsed = Definitions.MaxDriverVersionPart;
                    }

                    // Yields null when the version has no dot, and null also fails TryParse and
                    // falls back to MaxDriverVersionPart.
                    var currentDriverMinor = CurrentDriverVersion.Split(".").Skip(1).Take(1).FirstOrDefault();

                    var currentDriverMinorParsedSuccessfully =
                        int.TryParse(currentDriverMinor, out var currentDriverMinorParsed);

                    if (!currentDriverMinorParsedSuccessfully)
                    {
                        currentDriverMinorParsed = Definitions.MaxDriverVersionPart;
                    }

                    var packageMajor = PrinterProperties.GetMajorVersion;
                    var packageMinor = PrinterProperties.GetMinorVersion;

                    if (packageMajor > currentDriverMajorParsed)
                    {
                        return false;
                    }

                    if (packageMajor == currentDriverMajorParsed && packageMinor > currentDriverMinorParsed)
                    {
                        return false;
                    }
                }

                return true; // treat is as equal, even if the string cannot be parsed
            }
        }

        /// <summary>
        /// The state text, the up-to-date flag and the colour all depend on the version string, so
        /// all three are raised.
        /// </summary>
        public string CurrentDriverVersion
        {
            get => currentDriverVersion;
            set
            {
                this.RaiseAndSetIfChanged(ref currentDriverVersion, value);
                this.RaisePropertyChanged(nameof(DriverInstallStateText));
                this.RaisePropertyChanged(nameof(IsCurrentDriverVersionInstalled));
                this.RaisePropertyChanged(nameof(DriverInstallColor));
            }
        }

        /// <summary>
        /// Pink when the driver is missing, green when current, yellow when present but outdated.
        /// </summary>
        public ISolidColorBrush DriverInstallColor
        {
            get
            {
                if (IsDriverMissing) return Brushes.LightPink;

                return IsCurrentDriverVersionInstalled ? Brushes.LightGreen : Brushes.LightYellow;
            }
        }

        public ISolidColorBrush SettingsInstallColor
        {
            get
            {
                if (IsSettingsRegMissing) return Brushes.LightPink;
                return Brushes.LightGreen;
            }
        }

        public ISolidColorBrush PrinterInstallColor
        {
            get
            {
                if (IsPrinterMissing) return Brushes.LightPink;
                return Brushes.LightGreen;
            }
        }

        /// <summary>
        /// Built afresh on each read from the PrinterType descriptions, in enum value order.
        /// </summary>
        public List<string> PrinterSelectionItems => GetPrinterDescriptions().ToList();

        /// <summary>
        /// Example: a driver found at "5.2" and current reads as DriverFoundText followed by " -
        /// 5.2". The suffix is dropped when no version is known.
        /// </summary>
        public string DriverInstallStateText
        {
            get
            {
                if (IsDriverMissing) return Definitions.DriverNotFoundText;

                return (IsCurrentDriverVersionInstalled ? Definitions.DriverFoundText : Definitions.DriverOutdatedText) +
                       (CurrentDriverVersion.IsNotNullOrEmpty() ? " - " + CurrentDriverVersion : string.Empty);
            }
        }

        public string SettingsInstallStateText
        {
            get
            {
                return Definitions.SettingsNotWorkingText;
            }
        }

        public string PrinterCreationStateText
        {
            get
            {
                return IsPrinterMissing ? Definitions.PrinterNotFoundText : Definitions.PrinterFoundText;
            }
        }
        /// <summary>
        /// Converts the chosen description back into a PrinterType and stores it in
        /// PrinterProperties first, so the driver check started below already sees the new type.
        /// </summary>
        public string PrinterSelectionState
        {
            get => printerSelectionState; 
            set
            {
                var activePrinterType = value.GetValueByDescription<Definitions.PrinterType>();
                CurrentPrinterType = activePrinterType;
                this.RaiseAndSetIfChanged(ref printerSelectionState, value);
                // Fire-and-forget. CheckDriverVersion catches its own exceptions and logs them
                // instead of letting them escape.
                _ = OnPrinterChanged();
            }
        }

        /// <summary>
        /// Re-evaluates everything that depends on the printer type after the selection changes.
        /// </summary>
        private async Task OnPrinterChanged()
        {
            // Clears the URL fetched for the previous selection, which disables the settings and
            // printer commands until GetUrlClick runs again.
            CurrentReceivedUrl = string.Empty;
            await CheckDriverVersion();
            // Raised explicitly because the version string may be unchanged, and
            // RaiseAndSetIfChanged then stays silent.
            this.RaisePropertyChanged(nameof(DriverInstallStateText));
            this.RaisePropertyChanged(nameof(IsCurrentDriverVersionInstalled));
            this.RaisePropertyChanged(nameof(DriverInstallColor));
        }

        /// <summary>
        /// Delegates to the static PrinterProperties, so the selected type is shared with whatever
        /// else reads it there.
        /// </summary>
        private Definitions.PrinterType CurrentPrinterType
        {
            get => PrinterProperties.PrinterType;
            set => PrinterProperties.SetPrinterType(value);
        }

        #endregion

        #region Commands


        public ReactiveCommand<Unit, Unit> OnGetUrlClick { get; }

        public ReactiveCommand<Unit, Unit> OnCopyUrlClick { get; }

        public ReactiveCommand<Unit, Unit> OnInstallDriverClick { get; }

        public ReactiveCommand<Unit, Unit> OnCreatePrinterClick { get; }

        public ReactiveCommand<Unit, Unit> OnInstallSettingsClick { get; }

        /// <summary>
        /// Log entries, newest at index 0.
        /// </summary>
        public ObservableCollection<string> Results { get; private set; }
        public ReactiveCommand<Unit, Unit> OnSetPlotterModeClick { get; }

        #endregion

        #region Public methods

        public IObservable<bool> CanExecuteGetUrl()
        {
            return this.WhenAnyValue(x => x.HasUsernameAndPassword);
        }

        public IObservable<bool> IsCopyUrlEnabled()
        {
            return this.WhenAnyValue(x => x.IsCurrentUrlAvailable);
        }

        /// <summary>
        /// Enabled when the driver is missing or present but older than the package.
        /// </summary>
        public IObservable<bool> CanExecuteInstallDriver()
        {
            return this.WhenAnyValue(
                x => x.IsDriverMissing,
                x => x.IsCurrentDriverVersionInstalled,
                (driverMissing, currentVersionInstalled) => driverMissing == true || currentVersionInstalled == false);
        }


        /// <summary>
        /// Needs both missing settings and a fetched URL.
        /// </summary>
        public IObservable<bool> CanExecuteInstallSettings()
        {

            return this.WhenAnyValue(x => x.IsSettingsRegMissing, x => x.IsCurrentUrlAvailable,
                (settingsMissing, urlAvailable) => settingsMissing == true && urlAvailable == true);
        }

        /// <summary>
        /// Needs a missing printer, a fetched URL and an installed driver.
        /// </summary>
        public IObservable<bool> CanExecuteCreatePrinter()
        {
            return this.WhenAnyValue(x => x.IsPrinterMissing, x => x.IsCurrentUrlAvailable, x => x.IsDriverMissing,
                (printerMissing, urlAvailable, driverMissing) => printerMissing == true && urlAvailable == true && driverMissing == false);
        }

        /// <summary>
        /// Disables the hidden plotter command once the click count reaches the threshold.
        /// </summary>
        public IObservable<bool> CanExecutePlotterEeg()
        {
            return this.WhenAnyValue(x => x.CountOfHiddenPlotterClicks, clicks => clicks < NumberOfClicksNeededForPlotterMode);
        }

        private IEnumerable<string> GetPrinterDescriptions()
        {
            foreach (Enum value in Enum.GetValues(typeof(Definitions.PrinterType)))
            {
                yield return value.GetDescription();
            }
        }

        /// <summary>
        /// A clipboard failure is logged with a hint instead of being thrown.
        /// </summary>
        public async Task CopyUrlClick()
        {
            try
            {
                await ClipboardService.SetTextAsync(CurrentReceivedUrl);

                AddResult("Added printer url to clipboard.");
            }
            catch (Exception ex)
            {
                AddResult($"Error: {ex.Message}");
                AddResult("Try copying the url from the log control directly, please.");
            }
        }

        /// <summary>
        /// Fetches the user's printer URL, stores it only if it is usable, and then refreshes the
        /// printer state for this user on the current OS.
        /// </summary>
        public async Task GetUrlClick()
        {
            CurrentReceivedUrl = string.Empty;

            // Encodes "username:password" as UTF-8 Base64. Example: user "u" and password "p"
            // become "u:p", which gives "dTpw".
            var base64Authorization =
                Convert.ToBase64String(Encoding.UTF8.GetBytes(this.UsernameText + ":" + this.PasswordText));

            var client = new PaperCutApiClient();

            var printerUrl = await client.GetUserPrinterUrl(base64Authorization);

            // Any non-empty response is logged, including error text.
            if (printerUrl.IsNotNullOrEmpty())
            {
                AddResult(printerUrl);

                // Only responses that contain one of these markers go on to the URL and
                // installation checks.
                if (printerUrl.Contains("9164") || printerUrl.Contains("Follow-Me-QUAREZO") ||
                    printerUrl.Contains("Plotter-KS") || printerUrl.Contains("Follow-Me-Ricoh"))
                {
                    // A response carrying the error prefix or timeout marker is logged but not
                    // stored, so the URL-dependent commands stay disabled.
                    if (printerUrl.DoesNotContain(Definitions.ErrorPrefix) && printerUrl.DoesNotContain(Definitions.ErrorTimeout))
                    {
                        CurrentReceivedUrl = printerUrl; // only overwrite the url if there was no error message
                    }

                    // The installation checks run even when the response held an error and no URL
                    // was stored.
                    var installer = new PrinterInstaller(this.UsernameText);
                    AddResult($"PrinterName: {installer.PrinterName} ({installer.PrinterNameMac})");

                    bool isInstalled;
                    // Windows checks both the settings and the printer. macOS checks only the
                    // printer and logs the installer's result. Linux just writes the response to
                    // the console.
                    switch (this.os)
                    {
                        case Definitions.OS.Windows:
                            isInstalled = await installer.CheckIsSettingsSetWindows();
                            IsSettingsRegMissing = !isInstalled;

                            isInstalled = await installer.CheckIsInstalledWindows();
                            IsPrinterMissing = !isInstalled;
                            break;
                        case Definitions.OS.MacOS:
                            isInstalled = await installer.CheckIsInstalledMac();
                            IsPrinterMissing = !isInstalled;
                            AddResult(installer.LastResult);
                            break;
                        case Definitions.OS.Linux:
                            Console.WriteLine(printerUrl);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Installs the driver for the current OS and, on Windows and macOS, refreshes the
        /// installed version only after a successful install.
        /// </summary>
        public async Task InstallDriverClick()
        {
            AddResult("Installing from driver source: " + PrinterProperties.GetDriverDownloadUrl);

            var installer = new DriverInstaller();
            var isInstalled = false;
            switch (this.os)
            {
                case Definitions.OS.Windows:
                    isInstalled = await installer.InstallWindows();
                    if (isInstalled)
                    {
                        CurrentDriverVersion = await installer.GetDriverVersionWindows();
                    }

                    break;
                case Definitions.OS.MacOS:
                    isInstalled = await installer.InstallMac();
                    if (isInstalled)
                    {
                        CurrentDriverVersion = await installer.GetDriverVersionMac();
                    }

                    break;
                case Definitions.OS.Linux:
                    isInstalled = await installer.InstallLinux();
                    break;
            }

            // The installer's last message is logged whether or not the install succeeded.
            if (installer.LastResult.IsNotNullOrEmpty())
            {
                AddResult(installer.LastResult);
            }
            

            // If no OS case matched, isInstalled stays false and the driver is reported missing.
            IsDriverMissing = !isInstalled;

            if (!isDriverMissing && parentCloseable != null)
            {
                await parentCloseable.FocusOnRelevantControl();
            }
        }

        /// <summary>
        /// Timestamps the entry and inserts it at the top. With clear set, the log is emptied
        /// first. ResultText is rebuilt from all entries each time.
        /// </summary>
        private void AddResult(string result, bool clear = false)
        {
            if (clear)
            {
                Results.Clear();
            }

            Results.Insert(0, DateTime.Now.ToShortTimeString() + " - " + result);
            ResultText = string.Join("\r\n", Results);
        }

        /// <summary>
        /// Runs without an OS switch, and its result only updates the settings flag.
        /// </summary>
        public async Task InstallSettingsClick()
        {
            var installer = new PrinterInstaller(this.UsernameText);
            var success = await installer.CreateSettings();
            IsSettingsRegMissing = !success;
        }

        /// <summary>
        /// Installs the printer from the stored URL on Windows or macOS. Success is judged by
        /// IsPrinterMissing after the switch, and any exception is logged instead of thrown.
        /// </summary>
        public async Task CreatePrinterClick()
        {
            try
            {
                var installer = new PrinterInstaller(this.UsernameText);
                var created = false;
                switch (this.os)
                {
                    case Definitions.OS.Windows:
                    {
                        created = await installer.InstallWindows(CurrentReceivedUrl);
                        IsPrinterMissing = !created;
                        break;
                    }
                    case Definitions.OS.MacOS:
                    {
                        created = await installer.InstallMac(CurrentReceivedUrl);
                        IsPrinterMissing = !created;
                        break;
                    }
                }

                if (!IsPrinterMissing)
                {
                    AddResult("Drucker erfolgreich installiert.");
                }

                if (installer.LastResult.IsNotNullOrEmpty())
                {
                    AddResult(installer.LastResult);
                }
            }
            catch (Exception ex)
            {
                // The outer and inner messages are joined with no separator.
                AddResult(ex.Message + ex.InnerException?.Message);
            }
        }

        /// <summary>
        /// Each click raises the counter until it reaches the threshold. On that click plotter mode
        /// turns on and Init runs again, which resets the selection and rechecks the system.
        /// </summary>
        public async Task SetPlotterModeClick()
        {
            if (CountOfHiddenPlotterClicks < NumberOfClicksNeededForPlotterMode)
            {
                CountOfHiddenPlotterClicks++;
                try
                {
                    // Recomputed on every click, but it only becomes true on the threshold click,
                    // and the command is disabled after that.
                    IsPlotterMode = CountOfHiddenPlotterClicks >= NumberOfClicksNeededForPlotterMode;
                    if (IsPlotterMode)
                    {
                        await Init();
                    }
                    // Forces bindings on IsDriverMissing to refresh even when its value did not
                    // change.
                    this.RaisePropertyChanged(nameof(IsDriverMissing));
                }
                catch (Exception)
                {
                    
                }
            }
        }

        /// <summary>
        /// Detects the OS, hands it to PrinterProperties, and selects the default printer, which
        /// starts the driver and printer checks.
        /// </summary>
        public async Task Init()
        {
            IsWindows = false;
            CurrentReceivedUrl = string.Empty;

            // Linux is tested first, then macOS, and anything else is treated as Windows.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                os = Definitions.OS.Linux;
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                this.os = Definitions.OS.MacOS;
            }
            else
            {
                IsWindows = true;
                SetUsernameIfPossible();
            }

            // Has to run before the selection below, because that assignment starts checks that
            // depend on the OS.
            PrinterProperties.SetOS(os);

            // The setter always starts OnPrinterChanged, even when the text is unchanged, so
            // calling Init again re-runs every check.
            PrinterSelectionState = Definitions.DefaultPrinterSelectionStateText;

            // When Init is re-run for plotter mode, the startup log line is skipped.
            if (!IsPlotterMode)
            {
                AddResult($"Init - running on {os}");
                Console.WriteLine("Init");
            }
            
        }

        public void OnCloseClick()
        {
            parentCloseable?.Close();
        }

        #endregion

        #region Private methods

        private void SetUsernameIfPossible()
        {
            try
            {
                var info = WindowsIdentity.GetCurrent();
                var name = info.Name; // get windows username

                if (name != null)
                {
                    // Only names that contain one of these two domain markers are taken over.
                    if (name.Contains("quarezo.school.example") || name.Contains("branch-school.example"))
                    {
                        // A name with no backslash gives one part and is used as it is.
                        var split = name.Split('\\');
                        if (split.Count() > 1)
                        {
                            UsernameText =
                                $"{split[1]}@{split[0]}"; // remove the domain part and rearrange it for easier use
                        }
                        else
                        {
                            UsernameText = name; // atm. we are using local accounts that include the @
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Refreshes the missing flags and installed version for the current OS, then moves focus
        /// to the relevant control when the driver is present.
        /// </summary>
        private async Task CheckDriverVersion()
        {
            try
            {
                // The version is read only when the driver is present. Windows also checks the
                // settings, and Linux only reports the driver file path.
                switch (os)
                {
                    case Definitions.OS.MacOS:
                    {
                        var installer = new DriverInstaller();

                        var installed = await installer.CheckIsInstalledMac();

                        IsDriverMissing = !installed;
                        if (!isDriverMissing)
                        {
                            CurrentDriverVersion = await installer.GetDriverVersionMac();
                        }

                        var printerInstaller = new PrinterInstaller(this.UsernameText);
                        installed = await printerInstaller.CheckIsInstalledMac();
                        IsPrinterMissing = !installed;

                        break;
                    }
                    case Definitions.OS.Windows:
                    {
                        var installer = new DriverInstaller();

                        var installed = await installer.CheckIsInstalledWindows();

                        IsDriverMissing = !installed;
                        if (!isDriverMissing)
                        {
                            CurrentDriverVersion = await installer.GetDriverVersionWindows();
                        }

                        var printerInstaller = new PrinterInstaller(this.UsernameText);

                        installed = await printerInstaller.CheckIsSettingsSetWindows();

                        IsSettingsRegMissing = !installed;

                        installed = await printerInstaller.CheckIsInstalledWindows();
                        IsPrinterMissing = !installed;

                        break;
                    }
                    
                    case Definitions.OS.Linux:
                    {
                        var installer = new DriverInstaller();

                        var installed = await installer.CheckIsInstalledLinux();

                        IsDriverMissing = !installed;
                        if (!isDriverMissing)
                        {
                            AddResult("Already found " + installer.GetLinuxDriverFilePath +
                                      " on your system.");
                        }

                        break;
                    }
                }

                // Runs after every OS branch, so focus moves whenever the driver is found,
                // whatever the OS.
                if (!IsDriverMissing && parentCloseable != null)
                {
                    await parentCloseable.FocusOnRelevantControl();
                }
            }
            catch (Exception ex)
            {
                // Errors end up in the log instead of escaping the fire-and-forget call in the
                // printer selection setter.
                AddResult($"Error: {ex.Message}");
            }
        }

        #endregion
    }
}
