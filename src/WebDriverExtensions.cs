using System.Linq;
using OpenQA.Selenium;

namespace QuaraNo.Cms.SeleniumTests.Extensions
{
    public static class WebDriverExtensions
    {
        /// <summary>
        /// The first element that matches, or null while none does, so a wait keeps polling.
        /// </summary>
        public static IWebElement FindElementBy(this IWebDriver driver, By by)
        {
            return driver.FindElements(by).FirstOrDefault();
        }
    }
}
