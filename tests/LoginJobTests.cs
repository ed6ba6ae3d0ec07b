/*
 * Drives a HostSession with scripted taps, waits, drags and shows, then checks the printed screens
 * and the saved preferences for each entry step: the notice's two agreement dialogs and its
 * refusal, the real-name form's checks and saved result, the age tip from two views, and the
 * settings dialog's anti-addiction info and audio toggles. Each test owns one session inside
 * using, and a later Run in the same session sees the preferences the earlier Run saved, which
 * several tests rely on.
 */
using Xunit;

// The entry jobs (issue 11): the notice, login, real-name check, age tip, anti-addiction info and the settings, each
// through the host's built program. The start job itself (BtnOk, the farm, the next login, offline play) is in StartTests.
public class LoginJobTests
{
    /// <summary>
    /// Eighteen characters long; the real-name test types it after a ten-character entry is
    /// refused, and expects the same text back from the saved IDNUM preference.
    /// </summary>
    private const string ValidId = "110101199003071234";

    [Fact]
    public void NoticeOpensBothAgreementsAndRefusingQuitsWithoutKeepingIt()
    {
        using (var session = new HostSession())
        {
            // The half-second wait lets the notice come up before the first tap, and each "show"
            // prints one screen, so the three shows are checked below in order as game agreement,
            // privacy agreement, then the notice after both closed.
            var output = session.Run("wait 0.5", "tap BtnGameAgreement", "show", "tap btnClose", "tap BtnPrivacyAgreement", "show",
                "drag ImgPrivacyAgreement 0 2000", "tap btnClose", "show", "tap BtnReject", "show");
            var shows = HostSession.Shows(output);
            Assert.Equal(3, shows.Length);
            Assert.Contains("[GameAgreementDialog]", shows[0]);
            Assert.Contains("[PrivacyAgreementDialog]", shows[1]);
            // Dragged up past its MaxHeight, the agreement image stops there.
            Assert.Contains("dragged ImgPrivacyAgreement to (0.0, 1200.0, 0.0)", output);
            Assert.DoesNotContain("[GameAgreementDialog]", shows[1]);
            Assert.Contains("[LimitsOfAuthorityDialog]", shows[2]);
            Assert.DoesNotContain("AgreementDialog]", shows[2]);
            Assert.EndsWith("tapped BtnReject\nquit\n", output);
            Assert.False(session.Prefs().ContainsKey(StorageMgr.AGREEMENT));

            // Same session, fresh run: because the refusal saved no agreement key, the notice
            // shows again, and its BtnClose also quits.
            output = session.Run("wait 0.5", "show", "tap BtnClose", "show");
            Assert.Contains("[LimitsOfAuthorityDialog]", Assert.Single(HostSession.Shows(output)));
            Assert.EndsWith("tapped BtnClose\nquit\n", output);
        }
    }

    [Fact]
    public void RealNameCheckRefusesEmptyOrBadEntriesThenVerifiesOnceAndTheGameGoesOn()
    {
        using (var session = new HostSession())
        {
            // Set before Run so the host's environment carries it; the test relies on it to bring
            // RealNameDialog up after BtnOk.
            session.Env["FARM_SERVER_IFSMRZ"] = "1";
            // Five shows in order: the form, an empty name, a name with no id, a ten-character id,
            // then the valid id; after that a one-second wait, closing the common dialog and
            // opening settings let the fifth show read BtnRealName's state.
            var output = session.Run("wait 0.5", "tap BtnOk", "wait 0.2", "show",
                "tap BtnOk", "show",
                "type InputName 张三", "tap BtnOk", "show",
                "type InputId 1101011990", "tap BtnOk", "wait 0.1", "show",
                "type InputId " + ValidId, "tap BtnOk", "wait 1", "tap BtnCommonClosed", "tap BtnSet", "show");
            var shows = HostSession.Shows(output);
            Assert.Contains("[RealNameDialog]", shows[0]);
            Assert.Contains("world: LoginScene", shows[0]);
            Assert.Contains("MessageTips: 名字不得为空,请重新填写", shows[1]);
            Assert.Contains("MessageTips: 请如实填写您的身份证号!", shows[2]);
            Assert.Contains("MessageTips: 身份证号须为18位", shows[3]);
            Assert.Contains("world: LoginScene", shows[3]);
            Assert.DoesNotContain("[RealNameDialog]", shows[4]);
            Assert.Contains("world: MainScene, block 461", shows[4]);
            Assert.Contains("BtnRealName (button, off)\n  Text: 已认证", shows[4]);
            // Read after the run finished: the check flag saved as 1 and the id kept exactly as
            // typed.
            var prefs = session.Prefs();
            Assert.Equal(1, prefs[StorageMgr.ID_CARD_CHECK].GetInt32());
            Assert.Equal(ValidId, prefs[StorageMgr.IDNUM].GetString());

            // With the flag saved, a further run in the same session must reach MainScene without
            // the form.
            var later = Assert.Single(HostSession.Shows(session.Run("wait 1", "show")));
            Assert.DoesNotContain("[RealNameDialog]", later);
            Assert.Contains("world: MainScene", later);
        }
    }

    [Fact]
    public void AgeTipOpensFromTheLoginAndTheLoadingViewsAndCloses()
    {
        using (var session = new HostSession())
        {
            // Shows 0 and 1 are on the login view before and after closing the tip; BtnOk then
            // moves to the loading view, where shows 2 and 3 repeat the same open and close.
            var shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnAgeTip", "show", "tap btnClose", "show",
                "tap BtnOk", "wait 0.1", "tap BtnAgeTip", "show", "tap btnClose", "show"));
            Assert.Contains("[LoginView]", shows[0]);
            Assert.Contains("[AgeTipDialog]", shows[0]);
            Assert.DoesNotContain("[AgeTipDialog]", shows[1]);
            Assert.Contains("[LoadingView]", shows[2]);
            Assert.DoesNotContain("[LoginView]", shows[2]);
            Assert.Contains("[AgeTipDialog]", shows[2]);
            Assert.DoesNotContain("[AgeTipDialog]", shows[3]);
        }
    }

    [Fact]
    public void SettingsCheckOpensTheAntiAddictionInfo()
    {
        // Starts from a played save past the tutorial, so BtnSet is on the main view after a
        // one-second wait.
        using (var session = HostSession.Played(HostSession.PastTutorial(0)))
        {
            var output = session.Run("wait 1", "tap BtnSet", "tap BtnCheck", "show");
            Assert.Contains("[SettingDialog]", output);
            Assert.Contains("[AntiAddictionDialog]", output);
        }
    }

    [Fact]
    public void MusicAndSoundSwitchOffHoldAfterARestartAndSwitchOnAgain()
    {
        using (var session = HostSession.Played(HostSession.PastTutorial(0)))
        {
            // Both toggles start on and one tap switches each off; the saved flags then read 1 for
            // off, the opposite of the toggle text.
            var off = session.Run("wait 1", "tap BtnSet", "show", "tap toggleBgm", "tap toggleSound", "show");
            Assert.Contains("toggleSound (toggle on)\n  toggleBgm (toggle on)", HostSession.Shows(off)[0]);
            Assert.Contains("toggleSound (toggle off)\n  toggleBgm (toggle off)", HostSession.Shows(off)[1]);
            Assert.Contains("audio: music playing at volume 0, sound at volume 0", HostSession.Shows(off)[1]);
            var prefs = session.Prefs();
            Assert.Equal(1, prefs["bgm"].GetInt32());
            Assert.Equal(1, prefs["sound"].GetInt32());

            // The off state carries into the next run: before any tap the toggles show off and
            // music stopped, then tapping turns them on and sets both flags back to 0.
            var on = HostSession.Shows(session.Run("wait 1", "tap BtnSet", "show", "tap toggleBgm", "tap toggleSound", "show"));
            Assert.Contains("toggleSound (toggle off)\n  toggleBgm (toggle off)", on[0]);
            Assert.Contains("audio: music stopped", on[0]);
            Assert.Contains("toggleSound (toggle on)\n  toggleBgm (toggle on)", on[1]);
            Assert.Contains("audio: music playing at volume 1, sound at volume 1", on[1]);
            prefs = session.Prefs();
            Assert.Equal(0, prefs["bgm"].GetInt32());
            Assert.Equal(0, prefs["sound"].GetInt32());
        }
    }
}
