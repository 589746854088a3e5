/*
 * Builds a fixed catalogue of LightShow objects when constructed and exposes them through public
 * fields and lists for other code to pick from. The constructor is the only code here. For each
 * entry it calls new LightShow with a relative .lampshow path and a six-digit hex literal, grouped
 * under region headings. Single shows go into named fields, and related sets go into lists whose
 * indices come from the order of the Add calls. Nothing is created lazily, and each new LightShows
 * builds its own separate set of shows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The class derives from nothing, so unlike a Unity component it is made with new. Every field is
/// public and writable, so any holder of the instance can replace a show or edit a list.
/// </summary>
public class LightShows
{
    #region Definitions
    /// <summary>
    /// A field name does not always match the file loaded into it, so search by path when tracing a
    /// show. For example, extra_ball_ls loads general/EB_collect and jackpotSuperGet loads
    /// gasChase/doorJackpotGet.
    /// </summary>
    public LightShow doorDummyHit_0;
    public LightShow doorDummyHit_last;
    public LightShow doorMistHitPrompt;
    public LightShow doorMistSplit;
    public LightShow doorMistFailRelease;
    public LightShow doorEject;
    public LightShow dinnerChomp;
    public LightShow skillShotGet;
    public LightShow skillShotGetSuper;
    public LightShow BBQget;
    public LightShow BBQgetINORDER;
    public LightShow loop_pull;
    public LightShow scoop_chain_ring;
    public LightShow scoop_chain_ring_red;

    public LightShow frank_leftRight;
    public LightShow frank_rightLeft;
    public LightShow franklinBBQlite;
    public LightShow franklinBBQget;
    public LightShow franklinBBQgetLast;

    public LightShow swoosh0;
    public LightShow swoosh1;
    public LightShow swoosh2;
    public LightShow swoosh3;
    public LightShow swoosh4;
    public LightShow swoosh5;

    public LightShow splatter0;
    public LightShow splatter1;

    public LightShow eob_blood_start;
    public LightShow eob_blood_end;

    public LightShow cookEject;
    public LightShow cookScrew;

    public LightShow bloodYellow;

    public LightShow bloodSidesBeat;

    public LightShow bloodDripping;

    public LightShow bloodsplosionman;

    public LightShow bloodDripFill;

    public LightShow freezeShatter;

    public LightShow passLtR;
    public LightShow passRtL;
    public LightShow roadLines_slow;
    public LightShow roadLines_fast;
    public LightShow snapShot;
    public LightShow snapShot_super;
    public LightShow woodsDoorPrompt;
    public LightShow woodsDoorClosed;
    public LightShow woodsStatsBurst;
    public LightShow woodsLaunch;
    public LightShow woodsCover;
    public LightShow woodsFinal;
    public LightShow graveFilled;
    public LightShow chain_cw;
    public LightShow chain_ccw;
    public LightShow slice_left;
    public LightShow slice_right;
    public LightShow scoop_orbit;
    public LightShow chaseMBstart;
    public LightShow jackpotChange1A;
    public LightShow jackpotChange1B;
    public LightShow jackpotChange2A;
    public LightShow jackpotChange2B;
    public LightShow jackpotSuperGet;
    public LightShow torment_simple;

    public LightShow hookMBfreezerLocked;
    public LightShow hookMBfreezerReleased;
    public LightShow hookMBVUK;

    public LightShow hook_lock_ready;
    public LightShow hook_MB_start;
    public LightShow doorPrompt;
    public LightShow mystery_lit;
    public LightShow sawFast;
    public LightShow sawStop;
    public LightShow frontScoopEject;

    public LightShow extra_ball_ls;

    public LightShow familyToArrow;
    public LightShow familySearch;
    public LightShow familyFound;
    public LightShow familyStart;
    public LightShow familyKill;
    public LightShow familyEscape;
    public LightShow familyWipe;

    public LightShow bonus_combo_start;
    public LightShow bonus_combo_made;
    public LightShow bonus_lock_loop;

    public LightShow bonus_all_locks;
    public LightShow bonus_jackpot_get;
    public LightShow bonus_MB_loop;
    #endregion

    /// <summary>
    /// Field initializers run before the constructor body, which is why the Add calls below never
    /// see a null list. Each list's contents and indices are set only by the Add order in the
    /// constructor.
    /// </summary>
    public List<LightShow> splats = new List<LightShow>();
    public List<LightShow> cookZoom = new List<LightShow>();
    public List<LightShow> chaseArrows = new List<LightShow>();
    public List<LightShow> woodsChaseArrows = new List<LightShow>();
    public List<LightShow> copArrows = new List<LightShow>();
    public List<LightShow> digShows = new List<LightShow>();
    public List<LightShow> digStatic = new List<LightShow>();
    public List<LightShow> redSlashes = new List<LightShow>();
    public List<LightShow> gasChaseShows = new List<LightShow>();
    public List<LightShow> corwin = new List<LightShow>();
    public List<LightShow> laneShow = new List<LightShow>();
    public List<LightShow> bonus_locks = new List<LightShow>();

    /// <summary>
    /// All shows are created in one pass. The order of regions does not matter for named fields,
    /// but inside a list the Add order fixes each index. Inserting a line shifts every later index
    /// in that list, so code that picks by number would get a different show.
    /// </summary>
    public LightShows()
    {
        #region Bonus Stuff
        bonus_combo_start = new LightShow("bonus/bonus_combo_start.lampshow", 0xFFFFFF);
        bonus_combo_made = new LightShow("bonus/bonus_combo_made.lampshow", 0xFFFFFF);
        bonus_lock_loop = new LightShow("bonus/bonus_lock_loop.lampshow", 0xFFFFFF);
        // bonus_locks gets four entries, with bonus_lock_0 to bonus_lock_3 at indices 0 to 3.
        bonus_locks.Add(new LightShow("bonus/bonus_lock_0.lampshow", 0xFFFFFF));
        bonus_locks.Add(new LightShow("bonus/bonus_lock_1.lampshow", 0xFFFFFF));
        bonus_locks.Add(new LightShow("bonus/bonus_lock_2.lampshow", 0xFFFFFF));
        bonus_locks.Add(new LightShow("bonus/bonus_lock_3.lampshow", 0xFFFFFF));
        bonus_all_locks = new LightShow("bonus/bonus_all_locks.lampshow", 0xFFFFFF);
        bonus_MB_loop = new LightShow("bonus/bonus_MB_loop.lampshow", 0xFFFFFF);
        bonus_jackpot_get = new LightShow("bonus/bonus_jackpot_get.lampshow", 0xFFFFFF);
        #endregion

        #region Attract Mode
        // corwin gets six entries numbered from 1, so c1 is index 0 and c6 is index 5.
        corwin.Add(new LightShow("attract/c1.lampshow", 0xFFFFFF));
        corwin.Add(new LightShow("attract/c2.lampshow", 0xFFFFFF));
        corwin.Add(new LightShow("attract/c3.lampshow", 0xFFFFFF));
        corwin.Add(new LightShow("attract/c4.lampshow", 0xFFFFFF));
        corwin.Add(new LightShow("attract/c5.lampshow", 0xFFFFFF));
        corwin.Add(new LightShow("attract/c6.lampshow", 0xFFFFFF));
        #endregion

        #region General Stuff
        // doorEject loads from the doorMode folder even though it sits in this region, while
        // extra_ball_ls further down loads from general under Door Stuff. Region names group the
        // code, not the folders.
        doorEject = new LightShow("doorMode/doorEject.lampshow", 0xFFFFFF);
        dinnerChomp = new LightShow("dinner/dinnerChomp.lampshow", 0xFFFFFF);
        doorPrompt = new LightShow("general/doorPrompt.lampshow", 0xFFFFFF);
        mystery_lit = new LightShow("general/mystery_lit.lampshow", 0xFFFFFF);
        sawFast = new LightShow("general/sawFast.lampshow", 0xFFFFFF);
        sawStop = new LightShow("general/sawStop.lampshow", 0xFFFFFF);
        frontScoopEject = new LightShow("general/front_scoop_eject.lampshow", 0xFFFFFF);
        #endregion

        #region Door Stuff
        doorDummyHit_0 = new LightShow("doorMode/doorDummyHit_0.lampshow", 0xFFFFFF);
        doorDummyHit_last = new LightShow("doorMode/doorDummyHit_last.lampshow", 0xFFFFFF);
        doorMistHitPrompt = new LightShow("doorMode/doorMistHitPrompt.lampshow", 0xFFFFFF);
        doorMistSplit = new LightShow("doorMode/doorMistSplit.lampshow", 0xFFFFFF);
        doorMistFailRelease = new LightShow("doorMode/doorMistFailRelease.lampshow", 0xFFFFFF);
        extra_ball_ls = new LightShow("general/EB_collect.lampshow", 0xFFFFFF);
        #endregion

        #region Skillshot/BBQ Shows
        skillShotGet = new LightShow("general/skillShotGet.lampshow", 0xFFFFFF);
        skillShotGetSuper = new LightShow("general/skillShotGetSuper.lampshow", 0xFFFFFF);
        BBQget = new LightShow("general/BBQget.lampshow", 0xFFFFFF);
        BBQgetINORDER = new LightShow("general/BBQgetINORDER.lampshow", 0xFFFFFF);
        #endregion

        #region loop_pull
        loop_pull = new LightShow("general/loop_pull.lampshow", 0xFFFFFF);
        scoop_chain_ring = new LightShow("general/scoop_chain_ring.lampshow", 0xFFFFFF);
        scoop_chain_ring_red = new LightShow("general/scoop_chain_ring_red.lampshow", 0xFFFFFF);
        #endregion

        #region splats
        // splatter0 and splatter1 are named fields and are not added to splats, so indexing splats
        // never reaches them.
        splatter0 = new LightShow("general/splatter0.lampshow", 0xFFFFFF);
        splatter1 = new LightShow("general/splatter1.lampshow", 0xFFFFFF);
        // splats gets 11 entries, splat0 to splat10 at indices 0 to 10, and unlike most shows here
        // they pass 0xFF0000 rather than 0xFFFFFF.
        splats.Add(new LightShow("general/splat0.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat1.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat2.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat3.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat4.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat5.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat6.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat7.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat8.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat9.lampshow", 0xFF0000));
        splats.Add(new LightShow("general/splat10.lampshow", 0xFF0000));
        #endregion

        #region Frank
        // The fields say leftRight and rightLeft while the files say left2right and right2left.
        // Each field loads the file for the same direction.
        frank_leftRight = new LightShow("franklin/frank_left2right.lampshow", 0xFFFFFF);
        frank_rightLeft = new LightShow("franklin/frank_right2left.lampshow", 0xFFFFFF);

        franklinBBQlite = new LightShow("franklin/BBQliteFranklin.lampshow", 0xFFFFFF);
        franklinBBQget = new LightShow("franklin/BBQgetFranklin.lampshow", 0xFFFFFF);
        franklinBBQgetLast = new LightShow("franklin/BBQgetFranklinLast.lampshow", 0xFFFFFF);
        #endregion

        #region sawBlade
        // The six swoosh shows are separate fields rather than a list, so choosing one by number
        // needs explicit code for each field.
        swoosh0 = new LightShow("general/swoosh0.lampshow", 0xFFFFFF);
        swoosh1 = new LightShow("general/swoosh1.lampshow", 0xFFFFFF);
        swoosh2 = new LightShow("general/swoosh2.lampshow", 0xFFFFFF);
        swoosh3 = new LightShow("general/swoosh3.lampshow", 0xFFFFFF);
        swoosh4 = new LightShow("general/swoosh4.lampshow", 0xFFFFFF);
        swoosh5 = new LightShow("general/swoosh5.lampshow", 0xFFFFFF);

        #endregion

        #region EOB blood
        eob_blood_start = new LightShow("general/eob_blood_start.lampshow", 0xFFFFFF);
        eob_blood_end = new LightShow("general/eob_blood_end.lampshow", 0xFFFFFF);
        #endregion

        #region Grandpa
        // Every show in this region passes a second argument other than 0xFFFFFF: 0xFFFF00 for
        // bloodYellow and 0xFF0000 for the other four.
        bloodYellow = new LightShow("grandpa/blood_yellow.lampshow", 0xFFFF00);

        bloodSidesBeat = new LightShow("grandpa/bloodSidesBeat.lampshow", 0xFF0000);

        bloodDripping = new LightShow("grandpa/bloodDripping.lampshow", 0xFF0000);

        bloodsplosionman = new LightShow("grandpa/bloodsplosionman.lampshow", 0xFF0000);

        bloodDripFill = new LightShow("grandpa/bloodDripFill.lampshow", 0xFF0000);
        #endregion

        #region Jerry
        freezeShatter = new LightShow("jerry/freezeShatter.lampshow", 0xFFFFFF);
        #endregion

        #region Cook
        // cookZoom gets 12 entries: cookZoom0 to cookZoom6 at indices 0 to 6, then grinding at 7,
        // super_cook_burn at 8, cookBurn at 9, zoomYellow at 10 and zoomWhite at 11. Only indices
        // 0 to 6 follow the file numbers.
        cookZoom.Add(new LightShow("cook/cookZoom0.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/cookZoom1.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/cookZoom2.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/cookZoom3.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/cookZoom4.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/cookZoom5.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/cookZoom6.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/grinding.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/super_cook_burn.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/cookBurn.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/zoomYellow.lampshow", 0xFFFFFF));
        cookZoom.Add(new LightShow("cook/zoomWhite.lampshow", 0xFFFFFF));

        // cookEject and cookScrew are named fields outside cookZoom, so they do not shift its
        // indices.
        cookEject = new LightShow("cook/cookFrontEject.lampshow", 0xFFFFFF);
        cookScrew = new LightShow("cook/screwing.lampshow", 0xFFFFFF);
        #endregion

        #region hitchhiker
        passLtR = new LightShow("hitchhiker/passLtR.lampshow", 0xFFFFFF);
        passRtL = new LightShow("hitchhiker/passRtL.lampshow", 0xFFFFFF);
        roadLines_slow = new LightShow("hitchhiker/roadLines_slow.lampshow", 0xFFFFFF);
        roadLines_fast = new LightShow("hitchhiker/roadLines_fast.lampshow", 0xFFFFFF);
        snapShot = new LightShow("hitchhiker/snapShot.lampshow", 0xFFFFFF);
        snapShot_super = new LightShow("hitchhiker/snapShot_super.lampshow", 0xFFFFFF);
        #endregion

        #region Woods
        // woodsChaseArrows gets eight entries whose file numbers skip 4 to 7 and 10. Indices 0 to
        // 3 hold chase_arrow_0 to chase_arrow_3, then index 4 holds chase_arrow_8, 5 holds 9, 6
        // holds 11 and 7 holds 12, so a file number cannot be used as the index.
        woodsChaseArrows.Add(new LightShow("woods/chase_arrow_0.lampshow", 0x0000FF));
        woodsChaseArrows.Add(new LightShow("woods/chase_arrow_1.lampshow", 0x0000FF));
        woodsChaseArrows.Add(new LightShow("woods/chase_arrow_2.lampshow", 0x0000FF));
        woodsChaseArrows.Add(new LightShow("woods/chase_arrow_3.lampshow", 0x0000FF));
        woodsChaseArrows.Add(new LightShow("woods/chase_arrow_8.lampshow", 0x0000FF));
        woodsChaseArrows.Add(new LightShow("woods/chase_arrow_9.lampshow", 0x0000FF));
        woodsChaseArrows.Add(new LightShow("woods/chase_arrow_11.lampshow", 0x0000FF));
        woodsChaseArrows.Add(new LightShow("woods/chase_arrow_12.lampshow", 0x0000FF));

        // Every woods show, arrows included, passes 0x0000FF as its second argument, and no other
        // region does.
        woodsDoorPrompt = new LightShow("woods/door_prompt.lampshow", 0x0000FF);
        woodsDoorClosed = new LightShow("woods/door_close.lampshow", 0x0000FF);
        woodsStatsBurst = new LightShow("woods/stat_burst.lampshow", 0x0000FF);
        woodsLaunch = new LightShow("woods/launch.lampshow", 0x0000FF);
        woodsCover = new LightShow("woods/cover.lampshow", 0x0000FF);
        woodsFinal = new LightShow("woods/woodsFinal.lampshow", 0x0000FF);
        #endregion

        #region Grave
        // copArrows gets twelve entries with no gaps, so cop_arrow_n sits at index n for n from 0
        // to 11.
        copArrows.Add(new LightShow("grave/cop_arrow_0.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_1.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_2.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_3.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_4.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_5.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_6.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_7.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_8.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_9.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_10.lampshow", 0xFFFFFF));
        copArrows.Add(new LightShow("grave/cop_arrow_11.lampshow", 0xFFFFFF));
        #endregion

        #region Leatherface
        // redSlashes numbers its files from 1, so red_slice_1 is index 0 and red_slice_4 is index
        // 3.
        redSlashes.Add(new LightShow("leatherface/red_slice_1.lampshow", 0xFFFFFF));
        redSlashes.Add(new LightShow("leatherface/red_slice_2.lampshow", 0xFFFFFF));
        redSlashes.Add(new LightShow("leatherface/red_slice_3.lampshow", 0xFFFFFF));
        redSlashes.Add(new LightShow("leatherface/red_slice_4.lampshow", 0xFFFFFF));
        // The chain and slice shows come in direction pairs held in named fields, so they do not
        // affect the redSlashes indices.
        chain_cw = new LightShow("leatherface/chain_cw.lampshow", 0xFFFFFF);
        chain_ccw = new LightShow("leatherface/chain_ccw.lampshow", 0xFFFFFF);
        slice_left = new LightShow("leatherface/slice_left.lampshow", 0xFFFFFF);
        slice_right = new LightShow("leatherface/slice_right.lampshow", 0xFFFFFF);
        scoop_orbit = new LightShow("leatherface/scoop_orbit.lampshow", 0xFFFFFF);
        #endregion

        #region GasChase
        // gasChaseShows gets nine entries in this order: left path 0, left-to-right 1, right path
        // 2, right-to-left 3, path flash 4, big path flash 5, and the three MB flash shows at 6 to
        // 8. Code that picks by index depends on this order.
        gasChaseShows.Add(new LightShow("gasChase/gasChaseLeftPath.lampshow", 0xFFFFFF));
        gasChaseShows.Add(new LightShow("gasChase/gasChaseLeftToRight.lampshow", 0xFFFFFF));
        gasChaseShows.Add(new LightShow("gasChase/gasChaseRightPath.lampshow", 0xFFFFFF));
        gasChaseShows.Add(new LightShow("gasChase/gasChaseRightToLeft.lampshow", 0xFFFFFF));
        gasChaseShows.Add(new LightShow("gasChase/gasChasePathFlashGet.lampshow", 0xFFFFFF));
        gasChaseShows.Add(new LightShow("gasChase/gasChasePathFlashGetBIG.lampshow", 0xFFFFFF));
        gasChaseShows.Add(new LightShow("gasChase/gasChaseMBflash1.lampshow", 0xFFFFFF));
        gasChaseShows.Add(new LightShow("gasChase/gasChaseMBflash2.lampshow", 0xFFFFFF));
        gasChaseShows.Add(new LightShow("gasChase/gasChaseMBflash3.lampshow", 0xFFFFFF));
        // The jackpot-change shows are named fields outside gasChaseShows, so adding or removing
        // them leaves the list indices unchanged.
        jackpotChange1A = new LightShow("gasChase/jackpotChange1A.lampshow", 0xFFFFFF);
        jackpotChange1B = new LightShow("gasChase/jackpotChange1B.lampshow", 0xFFFFFF);
        jackpotChange2A = new LightShow("gasChase/jackpotChange2A.lampshow", 0xFFFFFF);
        jackpotChange2B = new LightShow("gasChase/jackpotChange2B.lampshow", 0xFFFFFF);
        jackpotSuperGet = new LightShow("gasChase/doorJackpotGet.lampshow", 0xFFFFFF);
        chaseMBstart = new LightShow("gasChase/chaseMBstart.lampshow", 0xFFFFFF);
        #endregion

        #region Pam
        torment_simple = new LightShow("pam/torment_simple.lampshow", 0xFFFFFF);
        #endregion

        #region Hook MB
        hookMBfreezerLocked = new LightShow("hookMB/hookMBfreezerLocked.lampshow", 0xFFFFFF);
        hookMBfreezerReleased = new LightShow("hookMB/hookMBfreezerReleased.lampshow", 0xFFFFFF);
        hookMBVUK = new LightShow("hookMB/hookMBVUK.lampshow", 0xFFFFFF);

        hook_lock_ready = new LightShow("hookMB/hook_lock_ready.lampshow", 0xFFFFFF);
        hook_MB_start = new LightShow("hookMB/hook_MB_start.lampshow", 0xFFFFFF);
        #endregion

        #region Family
        familyToArrow = new LightShow("theFamily/familyToArrow.lampshow", 0xFFFFFF);
        familySearch = new LightShow("theFamily/familySearch.lampshow", 0xFFFFFF);
        familyFound = new LightShow("theFamily/familyFound.lampshow", 0xFFFFFF);
        familyStart = new LightShow("theFamily/familyStart.lampshow", 0xFFFFFF);
        familyKill = new LightShow("theFamily/familyKill.lampshow", 0xFFFFFF);
        familyEscape = new LightShow("theFamily/familyEscape.lampshow", 0xFFFFFF);
        // laneShow gets four entries, with lane_0 to lane_3 at indices 0 to 3.
        laneShow.Add(new LightShow("theFamily/lane_0.lampshow", 0xFFFFFF));
        laneShow.Add(new LightShow("theFamily/lane_1.lampshow", 0xFFFFFF));
        laneShow.Add(new LightShow("theFamily/lane_2.lampshow", 0xFFFFFF));
        laneShow.Add(new LightShow("theFamily/lane_3.lampshow", 0xFFFFFF));
        // familyWipe is created after the lane shows but is a named field, so its position here
        // has no effect on laneShow.
        familyWipe = new LightShow("theFamily/familyWipe.lampshow", 0xFFFFFF);
        #endregion
    }
}
