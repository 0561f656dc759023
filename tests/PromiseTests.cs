/*
 * Checks the promise chain's ordering and error rules: handlers attached before or after
 * resolution each run once with the resolved value, and a second Resolve throws. It also checks
 * that a rejection, or a handler that throws, skips the following Then callbacks until a Catch
 * takes it.
 */
using System;
using System.Collections.Generic;
using RSG;
using Xunit;

public class PromiseTests
{
    [Fact]
    public void HandlersRunOnceWhetherAttachedBeforeOrAfterAndValuesFlowDownTheChain()
    {
        List<string> ran = new List<string>();
        Promise<int> promise = new Promise<int>();
        // The action Then passes the value 2 on unchanged, so the mapping Then yields "text 2".
        IPromise<string> chain = promise.Then(value => ran.Add("then " + value)).Then(value => "text " + value);
        promise.Resolve(2);
        chain.Done(value => ran.Add(value));
        promise.Then(value => ran.Add("late " + value));
        Assert.Equal(new[] { "then 2", "text 2", "late 2" }, ran);
        Assert.Throws<InvalidOperationException>(() => promise.Resolve(3));
    }

    [Fact]
    public void ARejectionOrAThrowingHandlerSkipsTheThensAndReachesCatch()
    {
        List<string> ran = new List<string>();
        Promise<int> rejected = new Promise<int>();
        rejected.Then(value => ran.Add("then"))
            .Then(value => value + 1)
            .Catch(error => ran.Add("catch " + error.Message))
            .Done(value => ran.Add("done " + value));
        rejected.Reject(new Exception("lost"));

        Promise<int> resolved = new Promise<int>();
        resolved.Then<int>(value => throw new Exception("thrown"))
            .Then(value => ran.Add("then"))
            .Catch(error => ran.Add("catch " + error.Message));
        resolved.Resolve(1);
        // Done after Catch sees 0, the int default, since the catch handler gives no value.
        Assert.Equal(new[] { "catch lost", "done 0", "catch thrown" }, ran);
    }
}
