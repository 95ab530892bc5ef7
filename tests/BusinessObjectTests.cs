/*
 * Checks that two SpliceEvent business objects built from equal contract data compare equal and
 * hash alike, so that a set keeps only one of them.
 */
using System;
using System.Collections.Generic;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
using Xunit;

public class BusinessObjectTests
{
    private static SpliceEvent Splice()
    {
        return new SpliceEvent(new Cyretix.As.Oib.Monitoring.Contracts.Data.Ois.SpliceEvent
        {
            TableLocation = 1,
            Track = 2,
            ComponentName = "C0603-100N",
            SpliceTime = new DateTime(2026, 12, 1, 8, 20, 0, DateTimeKind.Utc)
        });
    }

    [Fact]
    public void EqualSpliceEventsAreOneKey()
    {
        SpliceEvent first = Splice(), second = Splice();

        Assert.Equal(first, second);
        // Assert.Single on the set also needs matching hash codes; the Equal above would pass on
        // Equals alone.
        Assert.Single(new HashSet<SpliceEvent> { first, second });
    }
}
