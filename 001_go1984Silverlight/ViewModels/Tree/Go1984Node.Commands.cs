/*
 * Gives the root tree node lazily built delegate commands for exiting, switching full-screen on
 * and off, play and pause, update checks and clearing the local cache, each paired with a
 * can-execute predicate that reads current state. Most commands are cached in the shared commands
 * holder, so repeated reads return one instance. Paired commands read the same flag, Playing or
 * IsFullScreen, so only one of each pair is enabled at a time. Install-state changes and real
 * IsCheckingUpdate changes call ViewsNode.UpdateCommands so the predicates can be read again.
 */
using go1984Silverlight.Pages;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using System;
using System.Windows;

namespace go1984Silverlight.ViewModels.Tree
{
  public sealed partial class Go1984Node
  {
    /// <summary>
    /// Invokes the registered exit handler with this node as sender, and does nothing when no
    /// handler is attached.
    /// </summary>
    private void OnExit(ExitEventArgs e)
    {
      if (this.exitHandler == null)
        return;
      this.exitHandler(this, e);
    }

    public NodeDelegateCommand ExitCommand
    {
      get
      {
        // Built on first access and stored in the commands holder; CanExit always returns true, so
        // exit is always available.
        return this.commands.ExitCommand ?? (this.commands.ExitCommand = new NodeDelegateCommand(this, true, new Action<object>(this.ExitAsync), new Func<object, bool>(this.CanExit), PlayManager.DecodeString(1, 464567169, 5L), NodeDelegateCommand.DecodeString(7, null, null, 1542337992)));
      }
    }

    private bool CanExit(object e)
    {
      return true;
    }

    private bool GetIsActive()
    {
      return this.isActive;
    }

    private void SetIsActive(bool value)
    {
      this.isActive = value;
    }

    public NodeDelegateCommand FullScreenCommand
    {
      get
      {
        // Enabled only while the host is not full-screen, the exact opposite of
        // NormalScreenCommand, so exactly one of the two can execute.
        return this.commands.FullScreenCommand ?? (this.commands.FullScreenCommand = new NodeDelegateCommand(this, true, new Action<object>(this.EnterFullScreen), new Func<object, bool>(this.CanEnterFullScreen), ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'S', 1385596989, 3), CameraSelectorUserControl.DecodeString(6, 7L, 2147296403)));
      }
    }

    private bool CanEnterFullScreen(object e)
    {
      return !Application.Current.Host.Content.IsFullScreen;
    }

    private void EnterFullScreen(object e)
    {
      Application.Current.Host.Content.IsFullScreen = true;
    }

    public NodeDelegateCommand NormalScreenCommand
    {
      get
      {
        // Unlike the other commands, this one is cached in its own field rather than in the
        // commands holder.
        return this.normalScreenCommand ?? (this.normalScreenCommand = new NodeDelegateCommand(this, false, new Action<object>(this.NormalScreen), new Func<object, bool>(this.CanNormalScreen), ServerNode.DecodeString(6, 622502181, 7), ServerNode.DecodeString(15, 622503846, 4)));
      }
    }

    private bool CanNormalScreen(object e)
    {
      return Application.Current.Host.Content.IsFullScreen;
    }

    private void NormalScreen(object e)
    {
      Application.Current.Host.Content.IsFullScreen = false;
    }

    public NodeDelegateCommand PlayCommand
    {
      get
      {
        // Play and Pause both read PlayManager.Playing: with Playing false only Play is enabled,
        // and with Playing true only Pause is.
        return this.commands.PlayCommand ?? (this.commands.PlayCommand = new NodeDelegateCommand(this, false, new Action<object>(this.Play), new Func<object, bool>(this.CanPlay), Pairs.LocalizedStrings.GetFallbackText(), CamerasNodeControl.DecryptString(3710124, null, 2)));
      }
    }

    private bool CanPlay(object e)
    {
      return !this.PlayManager.Playing;
    }

    private void Play(object e)
    {
      this.PlayManager.Playing = true;
    }

    public NodeDelegateCommand PauseCommand
    {
      get
      {
        return this.commands.PauseCommand ?? (this.commands.PauseCommand = new NodeDelegateCommand(this, false, new Action<object>(this.Pause), new Func<object, bool>(this.CanPause), Pairs.LocalizedStrings.ResolveString(4, 1437369661, null), NotOOBPage.DecodeString(1578373995, 14L, 0)));
      }
    }

    private bool CanPause(object e)
    {
      return this.PlayManager.Playing;
    }

    private void Pause(object e)
    {
      this.PlayManager.Playing = false;
    }

    private void HandleInstallStateChanged(object sender, EventArgs e)
    {
      // Runs on each install-state change before the new state is copied and announced.
      ViewsNode.UpdateCommands<object, object>(this, null, 'Ū', 379);
      // Copies the current install-state text into InstallStateInfo so both hold the same value.
      this.InstallStateInfo.Value = this.InstallState;
      this.NotifyPropertyChanged(NotOOBPage.DecodeString(1578373918, 2L, 7));
    }

    public string InstallState
    {
      get
      {
        // Returns the enum name of the application's install state, for example "Installed" or
        // "NotInstalled".
        return Application.Current.InstallState.ToString();
      }
    }

    public bool IsCheckingUpdate
    {
      get
      {
        return this.commands.IsCheckingUpdate;
      }
      set
      {
        // Returns early when the value is unchanged, so UpdateCommands runs only on a real change.
        if (this.commands.IsCheckingUpdate == value)
          return;
        this.commands.IsCheckingUpdate = value;
        ViewsNode.UpdateCommands<object, object>(this, null, 'ɨ', 633);
      }
    }

    public NodeDelegateCommand CheckForUpdateCommand
    {
      get
      {
        return this.commands.CheckForUpdateCommand ?? (this.commands.CheckForUpdateCommand = new NodeDelegateCommand(this, false, new Action<object>(this.CheckForUpdate), new Func<object, bool>(this.CanCheckForUpdate), ServersNode.DecodeString(2002152149, typeof (ServerNodeControl), 2), CamerasNodeControl.DecryptString(3710139, null, 4)));
      }
    }

    private bool CanCheckForUpdate(object e)
    {
      // Update checks need an installed application and no check already running: Installed with
      // IsCheckingUpdate true gives false, and not installed gives false whatever the flag is.
      if (Model.Installed)
        return !this.IsCheckingUpdate;
      return false;
    }

    public NodeDelegateCommand ClearLocalCacheCommand
    {
      get
      {
        return this.commands.ClearLocalCacheCommand ?? (this.commands.ClearLocalCacheCommand = new NodeDelegateCommand(this, true, new Action<object>(this.ClearLocalCache), new Func<object, bool>(this.CanClearLocalCache), ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u0013', 1385596982, 6), null));
      }
    }

    private bool CanClearLocalCache(object e)
    {
      // Reads the static DiskCacheActive flag, so the command is enabled only while the disk cache
      // is active.
      return ReplayManager.DiskCacheActive;
    }

    private void ClearLocalCache(object e)
    {
      this.ReplayManager.ClearCacheAsync();
      // Runs as soon as ClearCacheAsync returns, because that call is not awaited here.
      Home.ReleaseLock<object>(this, 234, 170);
    }

    public string UnhandledExceptionText
    {
      get
      {
        return this.unhandledExceptionText;
      }
      set
      {
        // The value is stored and the change announced only when CheckStringSuffix returns true
        // for the new and current text; otherwise the setter leaves the text as it was.
        if (!EventNode.CheckStringSuffix<string, string>(value, this.UnhandledExceptionText, 998, 993))
          return;
        this.unhandledExceptionText = value;
        this.NotifyPropertyChanged(Pairs.LocalizedStrings.ResolveString(3, 1437369650, null));
      }
    }
  }
}
