/*
 * Holds the pricing page's state and logic. The input callbacks store the new employee count or
 * salary band and recompute the figures, which the render code reads on its next pass.
 * CalculateRecruitPrice derives the annual and monthly costs from the band and the count, then
 * draws a random salary and commission until the estimated saving over commission is above 500.
 * OpenDialog passes the chosen plan and figures to a quote form and reports the outcome in a
 * snackbar, and OnInfoClicked shows the explanation for a feature row.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Pages.Pricing.Components;
using Fendarel.App.Pwa.v2.Client.Shared;
using Color = MudBlazor.Color;
using Convert = System.Convert;
using Math = System.Math;
using Size = MudBlazor.Size;

namespace Fendarel.App.Pwa.v2.Client.Pages.Pricing;
[AllowAnonymous]
[Layout(typeof(AnnoymousLayout))]
[Route("/recruit/pricing")]
public partial class FendarelRecruit_Pricing
{
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    /// <summary>
    /// The defaults match the first select option and the annual radio, so the first render shows
    /// one employee in the lowest band on annual pricing.
    /// </summary>
    private int CandidateCount { get; set; }
    = 1;
    private int SalaryRange { get; set; }
    = 50000;
    private bool AnnualPricing { get; set; }
    = true;
    private bool IsCalculated { get; set; }

    /// <summary>
    /// Set only by CalculateRecruitPrice and read by the render code and OpenDialog.
    /// </summary>
    private decimal PredictableAnnualCost { get; set; }
    private decimal PredictableMonthlyCost { get; set; }
    private decimal AverageSavings { get; set; }
    private decimal AverageSalary { get; set; }
    private decimal AverageCommission { get; set; }
    /// <summary>
    /// Computes the figures before the first render; CalculateRecruitPrice contains no await, so it
    /// runs to completion synchronously.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {

        if(await CalculateRecruitPrice(CandidateCount, SalaryRange).ConfigureAwait(false))
        {
            IsCalculated = true;
        }
    }

    private async Task CandidateCountChanged(int count)
    {
        // The flag is cleared first, so a skipped calculation leaves it false.
        IsCalculated = false;
        CandidateCount = count;

        // A count of 0 is stored, but the previous prices stay in place.
        if (count == 0)
        {
            return;
        }

        if (await CalculateRecruitPrice(CandidateCount, SalaryRange).ConfigureAwait(false))
        {
            IsCalculated = true;
        }

    }
    private async Task SalaryRangeChanged(int selection)
    {
        IsCalculated = false;
        SalaryRange = selection;

        // A zero selection is stored without recalculating, which leaves the earlier figures.
        if (selection == 0)
        {
            return;
        }

        if (await CalculateRecruitPrice(CandidateCount, SalaryRange).ConfigureAwait(false))
        {
            IsCalculated = true;
        }

    }
    /// <summary>
    /// range is the band top divided by 50000 in integer division, before conversion, so 100000
    /// gives 2. With 3 employees the annual cost is 2 * 5000 * 3 = 30000, and the monthly cost is 2
    /// * 6000 * 3 / 12 = 3000.
    /// </summary>
    private async Task<bool> CalculateRecruitPrice(int candidateCount, int salaryRange)
    {
        decimal range = Convert.ToDecimal(salaryRange / 50000);
        PredictableAnnualCost = Math.Round((range * 5000) * candidateCount, 2);
        int standardFee = 6000;
        PredictableMonthlyCost = Math.Round(((range * standardFee) * candidateCount) / 12m, 2);
        Random random = new Random();

        // Random.Next excludes its upper bound, so the salary falls in [band - 50000, band) and
        // the commission is 15 to 19 percent. For example, with band 50000 and one employee the
        // cost is 5000; a salary of 40000 at 17 percent gives 6800 and a saving of 1800, which
        // ends the loop.
        do
        {
            AverageSalary = random.Next(salaryRange - 50000, salaryRange);
            AverageCommission = random.Next(15, 20);
            decimal estimatedAnnualCommission = (AverageSalary * (AverageCommission / 100)) * candidateCount;
            AverageSavings = estimatedAnnualCommission - PredictableAnnualCost;

        } while(AverageSavings <= 500);

        return true;
    }

    private async Task OpenDialog()
    {
        DialogOptions options = new DialogOptions { CloseOnEscapeKey = true };

    DialogParameters parameters = new DialogParameters();
        parameters.Add("AnnualPricing", AnnualPricing);

        // SetupFee carries the figure for the selected plan: the annual cost or the monthly
        // instalment.
        if (AnnualPricing)
        {
            parameters.Add("SetupFee", PredictableAnnualCost);
        }
        else
        {
            parameters.Add("SetupFee", PredictableMonthlyCost);
        }

        // The employee count and the salary band are sent under the form's TotalLocations and
        // TotalRooms parameters.
        parameters.Add("TotalLocations", CandidateCount);
        parameters.Add("TotalRooms", SalaryRange);
        //Preset
        parameters.Add("PropertyType", 99);
        parameters.Add("Currency", "AUD");
        parameters.Add("HubSpotPipeline", "default");
        parameters.Add("HubSpotStage", "13078455");
        var dialog = DialogService.Show<QuoteForm>("Start A Conversation With Fendarel Recruit", parameters, options);
        // Waits until the dialog closes. For a result that was not cancelled, Data is cast to bool
        // and taken as whether the enquiry was received.
        var result = await dialog.Result;
        if (!result.Canceled)
        {
            if ((bool)result.Data)
            {
                Snackbar.Add("We have successfully received your enquiry and will be in touch shortly. We really look forward to speaking with you.", Severity.Success);
            }
            else
            {
                // The failure snackbar stays until the user dismisses it and remains after
                // navigation.
                Snackbar.Add("Oh no, something has gone wrong. We have not got your enquiry, please email us at info@company.example and let us know.", Severity.Error,
                    config =>
                    {
                        config.BackgroundBlurred = true;
                        config.CloseAfterNavigation = false;
                        config.RequireInteraction = true;
                    });
            }
        }

    }

    private decimal roundToNearest(double num, int nearest)
    {
        if (num % nearest >= nearest / 2)
        {
            num += (num % nearest - nearest) * -1;
        }
        else if (num % nearest < nearest / 2)
        {
            num -= (num % nearest);
        }
        return Convert.ToDecimal(num);
    }

    /// <summary>
    /// These fields are shared between calls: a content number outside 1 to 9 leaves the last title
    /// and text, which are empty on first use.
    /// </summary>
    string messageTitle { get; set; } = string.Empty;
    string messageBox { get; set; } = string.Empty;
    /// <summary>
    /// Looks up the title and text for the number given by the feature row, then shows a message
    /// box with a single Ok button.
    /// </summary>
    private async void OnInfoClicked(int Content)
    {

        switch (Content)
        {
            case 1:
                {
                    messageTitle = "Pay in advance";
                    messageBox = "We keep our administration costs low so we can pass on the savings to you. Prepay for the number of credits you need to secure your new employees. Quick, simple and efficient.";

                    break;
                }
            case 2:
                {
                    messageTitle = "Recruit credits never expire";
                    messageBox = "If you don't use your prepaid credits, fear not. They never expire and you can use them when you are ready.";

                    break;
                }
            case 3:
                {
                    messageTitle = "Top-up anytime";
                    messageBox = "Recruitment is simple with Fendarel, have a rush on new roles. Simply top-up your credits and off you go.";

                    break;
                }

            case 4:
                {
                    messageTitle = "Dedicated recruiter";
                    messageBox = "Small companies never get dedicated recruiters. At Fendarel, you will always spead to the same person who knows your business inteimatly.";

                    break;
                }
            case 5:
                {
                    messageTitle = "Full visability 24/7/365";
                    messageBox = "Our smart tech gives you full visability, who role, who has applied, and where we are in the process. No surprises and no secrets!";

                    break;
                }
            case 6:
                {
                    messageTitle = "Three month candidate guarantee";
                    messageBox = "If a candidate does not work out in the first three months, fear not. We will return your credits in full, and then move onto finding someone more suitable.";

                    break;
                }
            case 7:
                {
                    messageTitle = "Credits consumed on success only";
                    messageBox = "So we coulnd't find someone, rare but it does happen. We don't consume your credits unless we are successful.";

                    break;
                }
            case 8:
                {
                    messageTitle = "Transition to/from in-house recruiting easily";
                    messageBox = "Our unique platform allows you to transition to an in-house recruiter as you grow, or back again if it doesn't work out.";

                    break;
                }
            case 9:
                {
                    messageTitle = "Pay monthly on a 12 month agreement";
                    messageBox = "Keep your budget in check with our easy 12 month agreement. Save costs and get predictable pricing in one package.";

                    break;
                }
        }

        await DialogService.ShowMessageBox(
                            title: messageTitle,
                            message: messageBox,
                            yesText: "Ok");
    }

}
