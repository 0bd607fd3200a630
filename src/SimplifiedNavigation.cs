/*
 * Wraps the Selenium web driver from a site test context with helpers to open site-relative paths,
 * read page state, wait for jQuery or elements, and run scripts. The constructor takes the driver
 * and public IP from the context once, while the port is read from the context each time a URL is
 * built. Relative paths go through an IUrlHelper from a fresh service scope and get the IP and
 * port prefixed. Dispose only drops the references, so the instance must not be used afterwards.
 */
using Microsoft.AspNetCore.Http;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using QuaraNo.Cms.SeleniumTests.Extensions;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Testing.Selenium
{
    public class SimplifiedNavigation<T> : IDisposable
        where T : CmsStartupBase
    {
        protected SeleniumSiteTestContext<T> _context;
        protected IWebDriver _driver;
        protected string _ip;

        public SimplifiedNavigation(SeleniumSiteTestContext<T> context)
        {
            _context = context;
            _driver = context.GetWebDriver();
            _ip = context.GetPublicIP();
        }

        public void Dispose()
        {
            // The driver is not quit or closed here; only this object's references are cleared.
            _driver = null;
            _context = null;
        }

        public virtual IServiceScope CreateNewScope()
        {
            return _context.CreateNewScope();
        }

        public virtual string GetFullUrl(string relativePath)
        {
            using (var scope = CreateNewScope())
            {
                var url = scope.ServiceProvider.GetService<IUrlHelper>().Content(relativePath);
                return "http://" + _ip + ":" + _context.Port + url;
            }
        }

        public virtual void Navigate(Uri uri)
        {
            _driver.Navigate().GoToUrl(uri.ToString());
        }

        public virtual void Navigate(String relativePath)
        {
            // Unlike the Uri overload, which passes the address as is, this builds an absolute URL
            // first.
            var url = GetFullUrl(relativePath);
            _driver.Navigate().GoToUrl(url);
        }

        public virtual String PageSource()
        {
            return _driver.PageSource;
        }

        public virtual string PageTitle()
        {
            return _driver.Title;
        }

        public virtual string PageUrl()
        {
            return _driver.Url;
        }

        /// <summary>
        /// Names the two browser kinds a Selenium test can pick: Chrome and Firefox.
        /// </summary>
        public virtual bool WaitForJquery()
        {
            var jsdriver = (IJavaScriptExecutor)_driver;
            bool hasjquery = false;

            // Polls up to 50 times with 100 ms sleeps, about five seconds plus script time,
            // stopping at the first check that finds jQuery.
            for (int attempt = 0; attempt < 50; attempt++)
            {
                if ((bool)jsdriver.ExecuteScript("return typeof jQuery != 'undefined'"))
                {
                    hasjquery = true;
                    break;
                }
                else
                    Thread.Sleep(100);
            }

            if (!hasjquery)
            {
                // On timeout the page source is written out for diagnosis, and false is returned
                // instead of an exception.
                Console.WriteLine(PageSource());
            }

            return hasjquery;
        }

        public virtual IWebElement WaitForForm(string formid)
        {
            // Matches the formid attribute, not id; the value sits inside single quotes in the
            // XPath.
            var xpath = "//form[@formid='" + formid + "']";
            return WaitForElement(xpath);
        }
        public virtual IWebElement WaitForElement(string elementSelector)
        {
            var wait = new WebDriverWait(_driver, new TimeSpan(0, 0, 10));
            var by = By.XPath(elementSelector);

            // Until repeats the lambda until it yields a non-null result and throws a timeout
            // exception after 10 seconds.
            return wait.Until((drv) => drv.FindElementBy(by));
        }

        public virtual object ExecuteScript(string script)
        {
            return ((IJavaScriptExecutor)_driver).ExecuteScript(script);
        }

        public virtual object ExecuteAsyncScript(string script)
        {
            // The script must call the callback passed as its last argument; the value it passes
            // becomes the result.
            return ((IJavaScriptExecutor)_driver).ExecuteAsyncScript(script);
        }
    }
}
