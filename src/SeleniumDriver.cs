namespace QuaraNo.Cms.Testing.Selenium
{
    /// <summary>
    /// Browsers the tests can run against.
    /// </summary>
    public enum SeleniumDriver
    {
        Chrome,
        Firefox
    }
}
