namespace Telerik.Tests
{
    using Xunit;

    public class Smoke
    {
        [Fact]
        public void Runs()
        {
            Assert.Equal("Cannot be null.", Assert.Throws<System.ArgumentNullException>(() => new DependencyInjection.Container().Resolve(null)).Message.Split('\n')[0].Trim());
        }
    }
}
