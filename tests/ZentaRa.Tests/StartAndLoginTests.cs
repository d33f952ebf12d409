/*
 * Checks where the app lands for a fresh phone, a sampler login and an admin login, and that a
 * wrong password keeps the login page open with its error label set.
 */
using Microsoft.Maui.Controls;
using ZentaRa.AppPages.AdminPages;
using ZentaRa.AppPages.Login;

namespace ZentaRa.Tests;

public class StartAndLoginTests
{
    [Fact]
    public void FreshPhoneShowsLoginPage()
    {
        using var phone = new Device();
        Assert.IsType<LoginPage>(phone.Start());
    }

    [Fact]
    public void SamplerLoginReachesMainPage()
    {
        using var phone = new Device();
        Page page = phone.Login("mario.rossi@example.it", "Campioni2026");
        Assert.IsType<MainPage>(page);
    }

    [Fact]
    public void AdminLoginReachesAdminPage()
    {
        using var phone = new Device();
        Assert.IsType<AdminPage>(phone.Login("anna.bianchi@example.it", "Gestione2026"));
    }

    [Fact]
    public void WrongPasswordStaysOnLoginWithMessage()
    {
        using var phone = new Device();
        Page page = phone.Login("mario.rossi@example.it", "sbagliata");
        Assert.IsType<LoginPage>(page);
        // The failure text is set on the page's lblLogin label, which is separate from the
        // messages collected in StandIn.Shown.
        Assert.Equal("Credenziali errate", phone.Find<Label>("lblLogin").Text);
    }
}
