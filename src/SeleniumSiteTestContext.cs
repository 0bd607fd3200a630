/*
 * Runs a web host built from startup class T on a given port and creates one headless browser
 * driver for tests to share. The constructor starts the host before returning, so the site answers
 * at once. The driver is created on the first GetWebDriver call and then reused. Dispose quits the
 * browser before stopping and disposing the host.
 */
using System;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Firefox;

namespace QuaraNo.Cms.Testing.Selenium
{
    /// <summary>
    /// Starts the site of startup class T on a port and supplies one web driver for it.
    /// </summary>
    public class SeleniumSiteTestContext<T> : IDisposable
        where T : CmsStartupBase
    {
        protected IHost _host;
        protected IWebDriver _driver;
        protected SeleniumDriver _browser;

        public SeleniumSiteTestContext(int port, SeleniumDriver driver = SeleniumDriver.Chrome)
        {
            Port = port;
            _browser = driver;
            _host = Host.CreateDefaultBuilder()
                .ConfigureWebHostDefaults(web => web.UseStartup<T>().UseUrls("http://" + GetPublicIP() + ":" + port))
                .Build();
            _host.Start();
        }

        public virtual int Port { get; }

        public virtual string GetPublicIP()
        {
            // The address the site listens on and the browser is sent to.
            return Environment.GetEnvironmentVariable("SELENIUM_PUBLIC_IP") ?? "127.0.0.1";
        }

        public virtual IWebDriver GetWebDriver()
        {
            if (_driver == null)
            {
                // Only Firefox is singled out, so any other value gets Chrome.
                if (_browser == SeleniumDriver.Firefox)
                {
                    var options = new FirefoxOptions();
                    options.AddArgument("-headless");
                    _driver = new FirefoxDriver(options);
                }
                else
                {
                    var options = new ChromeOptions();
                    // No sandbox as root, no background traffic on a closed network.
                    options.AddArguments("--headless", "--no-sandbox", "--disable-background-networking");
                    _driver = new ChromeDriver(options);
                }
            }

            return _driver;
        }

        public virtual IServiceScope CreateNewScope()
        {
            // The caller owns the scope and must dispose it. Scoped services resolved from it live
            // until then.
            return _host.Services.CreateScope();
        }

        public virtual void Dispose()
        {
            _driver?.Quit();
            // Clearing the field lets a later GetWebDriver start a new browser.
            _driver = null;
            _host.StopAsync().GetAwaiter().GetResult();
            _host.Dispose();
        }
    }
}
