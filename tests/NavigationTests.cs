/*
 * Tests drive a Site app through a Selenium test context on port 5391, checking
 * SimplifiedNavigation's navigation, page queries, waits and scripts. xUnit builds a new instance
 * per test, so each test gets its own context and navigation, torn down by Dispose. The navigation
 * wraps the context, so it is created after it and disposed before it.
 */
using System;
using OpenQA.Selenium;
using QuaraNo.Cms;
using QuaraNo.Cms.Testing.Selenium;
using Xunit;

/// <summary>
/// Empty CmsStartupBase subclass serving only as the type argument that picks the hosted site.
/// </summary>
public class Site : CmsStartupBase
{
}

public class NavigationTests : IDisposable
{
    const int Port = 5391;
    SeleniumSiteTestContext<Site> _context = new SeleniumSiteTestContext<Site>(Port);
    SimplifiedNavigation<Site> _navigation;

    public NavigationTests()
    {
        _navigation = new SimplifiedNavigation<Site>(_context);
    }

    public void Dispose()
    {
        _navigation.Dispose();
        _context.Dispose();
    }

    [Fact]
    public void NavigatesByAppRelativePath()
    {
        _navigation.Navigate("~/index.html");
        Assert.Equal("http://127.0.0.1:" + Port + "/index.html", _navigation.PageUrl());
        Assert.Equal("Index", _navigation.PageTitle());
        Assert.Contains("6 * 7", _navigation.PageSource());
    }

    [Fact]
    public void NavigatesByUri()
    {
        _navigation.Navigate(new Uri(_navigation.GetFullUrl("~/other.html")));
        Assert.Equal("Other", _navigation.PageTitle());
    }

    [Fact]
    public void WaitsForJquery()
    {
        _navigation.Navigate("~/index.html");
        Assert.True(_navigation.WaitForJquery());
        _navigation.Navigate("~/other.html");
        Assert.False(_navigation.WaitForJquery());
    }

    [Fact]
    public void WaitsForFormAndTimesOutOnMissingElement()
    {
        _navigation.Navigate("~/index.html");
        Assert.Equal("late", _navigation.WaitForForm("late").GetAttribute("formid"));
        Assert.Throws<WebDriverTimeoutException>(() => _navigation.WaitForElement("//form[@formid='none']"));
    }

    [Fact]
    public void RunsScripts()
    {
        _navigation.Navigate("~/index.html");
        // Selenium returns JavaScript whole numbers as long, so 42L is compared, not 42.
        Assert.Equal(42L, _navigation.ExecuteScript("return answer"));
        // Selenium passes a completion callback as the last argument; calling it with 'done'
        // yields the result.
        Assert.Equal("done", _navigation.ExecuteAsyncScript("arguments[0]('done')"));
    }

    [Fact]
    public void DisposeQuitsTheBrowserAndFreesThePort()
    {
        var driver = _context.GetWebDriver();
        _context.Dispose();
        Assert.ThrowsAny<Exception>(() => driver.Title);
        // Reassigned so teardown's Dispose acts on a fresh context, not the one disposed above.
        _context = new SeleniumSiteTestContext<Site>(Port);
    }
}
