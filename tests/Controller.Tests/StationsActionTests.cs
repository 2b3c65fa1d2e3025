/*
 * Drives StationsAction's steps one at a time: a test sets CurrentStep, calls Action, flips the
 * InputState flag the step waits on, then takes the finished step from a blocking collection fed
 * by ActionComplete. The cases are a scale rise that waits for its confirmation, a station move
 * that passes each barrel's data one station on, and steps refused while another runs or when they
 * are not the current step.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ControllerLib.Business.Component;
using ControllerLib.Business.Model;
using ControllerLib.Business.Model.CommonEnum;
using Xunit;

// The auto cycle's step machine. Its inputs are the static InputState and the read-back
// OutputState that the engine's I/O threads fill; the test sets them. (The SystemState that the
// engine passes in holds a WPF field and does not load under Mono; these steps do not use it.)
public class StationsActionTests
{
    readonly OutputState write = new OutputState(), readBack = new OutputState();
    /// <summary>
    /// The completions arrive on another thread; TryTake with a timeout waits for one, or proves
    /// none came within that time.
    /// </summary>
    readonly BlockingCollection<ActionSteps> completed = new BlockingCollection<ActionSteps>();

    StationsAction NewAction(Station[] stations, StationParameter totalCheck)
    {
        var action = new StationsAction(null, write, readBack, stations, totalCheck);
        // The handler is attached before any Action call, so no completion can be missed.
        action.ActionComplete += (step, obj) => completed.Add(step);
        return action;
    }

    static Station NewStation(int number)
    {
        // Four tanks numbered 1 to 4 for each station.
        var tanks = Enumerable.Range(1, 4).Select(n => new TankControl(n, null)).ToArray();
        return new Station(number, 2, new StationParameter(number, null), tanks, null, null, null, null, null, null);
    }

    [Fact]
    public void Scale_up_runs_to_its_end_once_the_rise_is_confirmed()
    {
        // InputState is static and outlives a test, so each test sets the flag it relies on before
        // starting the step.
        InputState.RiseConfirm = false;
        var action = NewAction(new Station[0], new StationParameter(100, null));
        action.CurrentStep = ActionSteps.ScaleUp;
        action.Action(ActionSteps.ScaleUp, false);
        Assert.True(SpinWait.SpinUntil(() => write.UpDown, 5000));
        // While the rise is unconfirmed the step sets its output but does not finish.
        Assert.False(completed.TryTake(out var step, 300));
        InputState.RiseConfirm = true;
        Assert.True(completed.TryTake(out step, 5000));
        Assert.Equal(ActionSteps.ScaleUp, step);
        // Once the step has finished the machine is no longer busy and will take the next step.
        Assert.False(action.isAction);
    }

    [Fact]
    public void Station_move_passes_each_barrel_one_station_on()
    {
        // Two stations, each holding a measuring barrel with its own work order, batch, weights
        // and formula.
        var stations = new[] { NewStation(1), NewStation(2) };
        var totalCheck = new StationParameter(100, null);
        stations[0].Parameter.StationTank = StationEnum.MeasuringTank;
        stations[0].Parameter.WorkOrderNo = "WO-B";
        stations[0].Parameter.CurrentBatch = 2;
        stations[0].Parameter.FormulaModels = new List<FormulaModel> { new FormulaModel { TankNo = 1, SetValue = 0.5 } };
        stations[0].MeasuringBucketWeight = 900;
        stations[1].Parameter.StationTank = StationEnum.MeasuringTank;
        stations[1].Parameter.WorkOrderNo = "WO-A";
        stations[1].Parameter.EmptyWeight = 850;
        stations[1].Parameter.FormulaModels = new List<FormulaModel> { new FormulaModel { TankNo = 3, ActualValue = 0.3 } };
        var action = NewAction(stations, totalCheck);
        action.CurrentStep = ActionSteps.StationMove;
        action.Action(ActionSteps.StationMove, false);
        Assert.True(completed.TryTake(out var step, 5000));
        Assert.Equal(ActionSteps.StationMove, step);

        // The last station's barrel goes to the total check, the first one's to the second station.
        Assert.Equal("WO-A", totalCheck.WorkOrderNo);
        // The empty weight and formula results go with the work order.
        Assert.Equal(850, totalCheck.EmptyWeight);
        Assert.Equal(0.3, totalCheck.FormulaModels.Single().ActualValue);
        Assert.Equal("WO-B", stations[1].Parameter.WorkOrderNo);
        Assert.Equal(2, stations[1].Parameter.CurrentBatch);
        Assert.Equal(900, stations[1].MeasuringBucketWeight);
        Assert.Equal(0.5, stations[1].Parameter.FormulaModels.Single().SetValue);
        // The first station is left empty, with an empty formula list rather than none.
        Assert.Equal(StationEnum.Empty, stations[0].Parameter.StationTank);
        Assert.Empty(stations[0].Parameter.FormulaModels);
    }

    [Fact]
    public void A_step_asked_while_another_runs_is_refused_and_the_machine_stays_usable()
    {
        InputState.DeclineConfirm = false;
        var action = NewAction(new Station[0], new StationParameter(100, null));
        action.CurrentStep = ActionSteps.ScaleDown;
        action.Action(ActionSteps.ScaleDown, false);
        action.Action(ActionSteps.ScaleUp, false);           // refused: scale down still waits
        InputState.DeclineConfirm = true;
        Assert.True(completed.TryTake(out var step, 5000));
        Assert.Equal(ActionSteps.ScaleDown, step);
        Assert.False(completed.TryTake(out step, 300));

        // A step that is not the current one is refused too, and the next one still runs.
        action.CurrentStep = ActionSteps.ConveyerStop;
        // CurrentStep is ConveyerStop, so ScaleDown is not the step due and nothing runs.
        action.Action(ActionSteps.ScaleDown, false);
        Assert.False(completed.TryTake(out step, 300));
        action.CurrentStep = ActionSteps.ScaleDown;
        // With the matching CurrentStep the same call runs normally: a refusal leaves nothing busy
        // behind it.
        action.Action(ActionSteps.ScaleDown, false);
        Assert.True(completed.TryTake(out step, 5000));
        Assert.Equal(ActionSteps.ScaleDown, step);
    }
}
