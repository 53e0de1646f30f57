/*
 * Exercises core framework pieces one at a time: the file-backed key-value store across
 * reopenings, filling dependencies into a subclass, the promise's single resolution and the static
 * event dispatcher's listener handling. The store test reopens through OpenStore after each
 * change, so the later reads come from the file and not from the same instance's memory. All three
 * test classes sit in the "Host" xunit collection, so xunit never runs them in parallel with each
 * other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Util;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class CoreTests
{
    /// <summary>
    /// Empty subclass: FillDependencies has to reach the private readonly fields declared on
    /// UserService, not on the object's own type.
    /// </summary>
    private class SubUserService : UserService { }

    /// <summary>
    /// Each call builds a new store over one file adapter and calls Awake on it, so the values seen
    /// afterwards are the ones written to the file.
    /// </summary>
    private static PersistencyService OpenStore()
    {
        var db = new PersistencyService(new IDataStoreAdapter[] { new FileDataStoreAdapter() });
        db.Awake();
        return db;
    }

    [Fact]
    public void StoreGivesBackEachTypeAfterRestartAndRemoveAndDeleteAllReachTheFile()
    {
        // The key-list assertion further down expects exactly the keys set in this test.
        Host.Reset();
        IPersistencyService db = OpenStore();
        db.SetInt("i", 7);
        // 1L << 40 is 1,099,511,627,776, beyond the int range, so a store that narrowed longs to
        // int would fail the read below.
        db.SetLong("l", 1L << 40);
        db.SetFloat("f", 2.5f);
        db.SetString("s", "text");
        db.SetBool("b", true);
        db.Destroy();

        db = OpenStore();
        // The indexer with a null default must give back a boxed int, so the stored type survives
        // the round trip and not just a value equal to 7.
        Assert.IsType<int>(db["i", null]);
        Assert.Equal(7, db.GetInt("i"));
        Assert.Equal(1L << 40, db.GetLong("l", 0));
        Assert.Equal(2.5f, db.GetFloat("f", 0));
        Assert.Equal("text", db.GetString("s", null));
        Assert.True(db.GetBool("b"));

        db.Remove("s");
        // Checked on a new instance: only the four other keys remain, sorted before comparing
        // because the test sets no order on GetKeys.
        db = OpenStore();
        Assert.Equal(new[] { "b", "f", "i", "l" }, db.GetKeys().Select(k => (string)k).OrderBy(k => k));

        // DeleteAll is called on the older instance and must still empty the file, as a new store
        // then sees no keys.
        db.DeleteAll();
        Assert.Empty(OpenStore().GetKeys());
    }

    [Fact]
    public void DependenciesFillPrivateReadonlyFieldsOfBaseClasses()
    {
        // With no adapters this store only keeps values in memory, which is enough to see what the
        // user service writes through it.
        var db = new PersistencyService(new IDataStoreAdapter[0]);
        var user = new SubUserService();
        GameServices.FillDependencies(user, new object[] { new AnalyticsService(), db, user });

        // Two calls give the same ID, and it is found in the injected store under "user_id", which
        // shows that the store field was filled.
        string id = user.GetUserID();
        Assert.Equal(id, user.GetUserID());
        Assert.Equal(id, db.GetString("user_id", null));
    }

    [Fact]
    public void PromiseKeepsTheFirstResolveAndRunsLateThenAtOnce()
    {
        // The executor hands out its resolver so the test can resolve after the first Then is
        // attached.
        Action<object> resolve = null;
        var promise = new Promise((res, rej) => resolve = res);
        var got = new List<object>();
        promise.Then(got.Add);
        resolve("first");
        // The second resolve must be ignored, and a Then attached after resolution runs at once
        // with the kept value, so the list holds "first" twice.
        resolve("second");
        promise.Then(got.Add);
        Assert.Equal(new object[] { "first", "first" }, got);
    }

    [Fact]
    public void OnceListenerFiresOnceAndHandlersMayRemoveThemselves()
    {
        int once = 0, always = 0, selfRemoving = 0;
        EventDispatcher.EventDispatchAction remover = null;
        // The handler removes itself while a dispatch is running, so dispatching must cope with
        // its listener list changing mid-loop.
        remover = (t, p) => { selfRemoving++; EventDispatcher.RemoveEventListener("core-test", remover); };
        EventDispatcher.AddEventListener("core-test", (t, p) => once++, true);
        EventDispatcher.AddEventListener("core-test", remover);
        EventDispatcher.AddEventListener("core-test", (t, p) => always++);

        EventDispatcher.DispatchEvent("core-test", null);
        EventDispatcher.DispatchEvent("core-test", null);
        // After two dispatches the one-shot listener and the self-removing one have each run once,
        // and the plain listener has run twice.
        Assert.Equal((1, 1, 2), (once, selfRemoving, always));
    }
}
