/*
 * Renders the recruit pricing calculator by building the Blazor render tree in code.
 * BuildRenderTree emits the stylesheet and a container whose grid BuildGridContent fills with four
 * parts: the employee-count field, the salary band selector, the payment-plan radios from
 * BuildPaymentOptions and the price card from BuildPricingTable. The inputs send values back
 * through callbacks into the component state (CandidateCount, SalaryRange, AnnualPricing). Each
 * re-render reads the figures computed from that state, so apart from the credit count this code
 * only displays values. Helpers wrap repeated items in regions so their inner sequence numbers can
 * restart at zero.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Color = MudBlazor.Color;
using Size = MudBlazor.Size;

namespace Fendarel.App.Pwa.v2.Client.Pages.Pricing;

public partial class FendarelRecruit_Pricing : ComponentBase
{
    /// <summary>
    /// Style block injected as raw markup on every render. Its class names are the ones
    /// BuildPricingTable and the button put on elements, so renaming either side loses the styling.
    /// Hovering the card recolours the header, the price, the list pins and the button.
    /// </summary>
    private const string PricingStyles = """
    <style>
        .demo10 {
            background: #4d4d4f;
            width: 80%;
        }

        .pricingTable10 {
            text-align: center
        }

            .pricingTable10 .pricingTable-header {
                padding: 30px 0;
                background: #4d4d4d;
                position: relative;
                transition: all .3s ease 0s
            }

            .pricingTable10:hover .pricingTable-header {
                background: #e13c27
            }

            .pricingTable10 .pricingTable-header:after, .pricingTable10 .pricingTable-header:before {
                content: "";
                width: 16px;
                height: 16px;
                border-radius: 50%;
                border: 1px solid #d9d9d8;
                position: absolute;
                bottom: 12px
            }

            .pricingTable10 .pricingTable-header:before {
                left: 40px
            }

            .pricingTable10 .pricingTable-header:after {
                right: 40px
            }

            .pricingTable10 .pricingTable-saving {
                padding: 30px 0;
                background: #4d4d4f;
                position: relative;
                transition: all .3s ease 0s
            }

            .pricingTable10:hover .pricingTable-saving {
                background: #e13c27
            }

            .pricingTable10 .heading {
                font-size: 20px;
                color: #fff;
                text-transform: uppercase;
                letter-spacing: 2px;
                margin-top: 0
            }

            .pricingTable10 .price-value {
                display: inline-block;
                position: relative;
                font-size: 55px;
                font-weight: 700;
                color: #09b1c5;
                transition: all .3s ease 0s
            }

            .pricingTable10 .saving-value {
                display: inline-block;
                position: relative;
                font-size: 55px;
                font-weight: 700;
                color: #42f50f;
                transition: all .3s ease 0s
            }

            .pricingTable10:hover .price-value {
                color: #fff
            }

            .pricingTable10 .currency {
                font-size: 30px;
                font-weight: 700;
                position: absolute;
                top: 6px;
                left: -19px
            }

            .pricingTable10 .month {
                font-size: 16px;
                color: #fff;
                position: relative;
                bottom: 15px;
                right: -30px;
                text-transform: lowercase
            }

            .pricingTable10 .pricing-content {
                padding-top: 50px;
                background: #fff;
                position: relative
            }

                .pricingTable10 .pricing-content:after, .pricingTable10 .pricing-content:before {
                    content: "";
                    width: 16px;
                    height: 16px;
                    border-radius: 50%;
                    border: 1px solid #7c7c7c;
                    position: absolute;
                    top: 12px
                }

                .pricingTable10 .pricing-content:before {
                    left: 40px
                }

                .pricingTable10 .pricing-content:after {
                    right: 40px
                }

                .pricingTable10 .pricing-content ul {
                    padding: 0 20px;
                    margin: 0;
                    list-style: none
                }

                    .pricingTable10 .pricing-content ul:after, .pricingTable10 .pricing-content ul:before {
                        content: "";
                        width: 8px;
                        height: 46px;
                        border-radius: 3px;
                        background: linear-gradient(to bottom,#818282 50%,#727373 50%);
                        position: absolute;
                        top: -22px;
                        z-index: 1;
                        box-shadow: 0 0 5px #707070;
                        transition: all .3s ease 0s
                    }

            .pricingTable10:hover .pricing-content ul:after, .pricingTable10:hover .pricing-content ul:before {
                background: linear-gradient(to bottom, #40c4db 50%,#34bacc 50%)
            }

            .pricingTable10 .pricing-content ul:before {
                left: 44px
            }

            .pricingTable10 .pricing-content ul:after {
                right: 44px
            }

            .pricingTable10 .pricing-content ul li {
                font-size: 15px;
                font-weight: 700;
                color: #777473;
                padding: 10px 0;
                border-bottom: 1px solid #d9d9d8
            }

                .pricingTable10 .pricing-content ul li:last-child {
                    border-bottom: none
                }

            .pricingTable10 .read {
                display: inline-block;
                font-size: 16px;
                color: #fff;
                text-transform: uppercase;
                background: #e13c27;
                padding: 8px 25px;
                margin: 30px 0;
                transition: all .3s ease 0s
            }

                .pricingTable10 .read:hover {
                    text-decoration: none
                }

            .pricingTable10:hover .read {
                background: #e13c27
            }
    </style>
    """;

    /// <summary>
    /// Sequence numbers are fixed per source position so the diff can match frames between renders.
    /// The nested fragment restarts at 0 because it is a separate RenderFragment with its own
    /// builder calls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The style markup is added before the container, so it sits at the top of the component's
        // output.
        builder.AddMarkupContent(0, PricingStyles);
        builder.OpenComponent<MudContainer>(1);
        // ChildContent is passed as a RenderFragment lambda that MudContainer invokes when it
        // renders, not at this point.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<MudGrid>(0);
            container.AddAttribute(1, "xs", "12");
            container.AddAttribute(2, "Justify", Justify.Center);
            // The method group is cast to RenderFragment, so BuildGridContent runs inside the
            // grid's own render.
            container.AddAttribute(3, "ChildContent", (RenderFragment)BuildGridContent);
            container.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds four MudItem cells at sequences 0, 4, 8 and 11; the gaps only keep the numbers unique
    /// and increasing within this builder. From medium width up, the two inputs share a row (md 6
    /// each) while the payment options and the table take the full width.
    /// </summary>
    private void BuildGridContent(RenderTreeBuilder grid)
    {
        grid.OpenComponent<MudItem>(0);
        grid.AddAttribute(1, "xs", 12);
        grid.AddAttribute(2, "md", 6);
        grid.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            // Value plus ValueChanged is the manual form of two-way binding. The field shows
            // CandidateCount, and on change it calls CandidateCountChanged, which stores the count
            // and recomputes the figures. The callback's receiver is this component, so the
            // component re-renders afterwards.
            item.OpenComponent<MudNumericField<int>>(0);
            item.AddAttribute(1, "Label", "The number of employees you hire each year?");
            item.AddAttribute(2, "HelperText", "How many roles do you need to fill per year?");
            item.AddAttribute(3, "Clearable", false);
            // The field limits input to 1 through 50; CandidateCountChanged still handles 0 by
            // skipping the recalculation.
            item.AddAttribute(4, "Min", 1);
            item.AddAttribute(5, "Max", 50);
            item.AddAttribute(6, "Step", 1);
            item.AddAttribute(7, "Variant", Variant.Outlined);
            item.AddAttribute(8, "Value", CandidateCount);
            item.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int>(this, CandidateCountChanged));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(4);
        grid.AddAttribute(5, "xs", 12);
        grid.AddAttribute(6, "md", 6);
        grid.AddAttribute(7, "ChildContent", (RenderFragment)(item =>
        {
            // Bound the same way as the count field: the selection goes to SalaryRangeChanged,
            // which recomputes the prices for the chosen band.
            item.OpenComponent<MudSelect<int>>(0);
            item.AddAttribute(1, "Variant", Variant.Text);
            item.AddAttribute(2, "HelperText", "Enter the average salary range your employees fall into");
            item.AddAttribute(3, "Label", "Please enter the salary range");
            item.AddAttribute(4, "Value", SalaryRange);
            item.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<int>(this, SalaryRangeChanged));
            item.AddAttribute(6, "ChildContent", (RenderFragment)(select =>
            {
                // Each option's value is the top of its salary band, not an index. Pricing divides
                // it by 50000, so the five choices give multipliers 1, 2, 3, 4 and 6 (300000 /
                // 50000). The first number is only the region's sequence.
                AddSalaryOption(select, 0, 50000, "$0 to $50,000");
                AddSalaryOption(select, 1, 100000, "$50,001 to $100,000");
                AddSalaryOption(select, 2, 150000, "$100,001 to $150,000");
                AddSalaryOption(select, 3, 200000, "$150,001 to $200,000");
                AddSalaryOption(select, 4, 300000, "$200,001 +");
            }));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(8);
        grid.AddAttribute(9, "xs", 12);
        grid.AddAttribute(10, "ChildContent", (RenderFragment)BuildPaymentOptions);
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(11);
        grid.AddAttribute(12, "xs", 12);
        grid.AddAttribute(13, "ChildContent", (RenderFragment)BuildPricingTable);
        grid.CloseComponent();
    }

    /// <summary>
    /// OpenRegion gives each option its own sequence space, so the inner numbers 0 to 2 can repeat
    /// across calls without clashing; the caller's sequence identifies the whole region.
    /// </summary>
    private static void AddSalaryOption(RenderTreeBuilder builder, int sequence, int value, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelectItem<int>>(0);
        builder.AddAttribute(1, "Value", value);
        // The label text is captured by the closure and written as encoded text content.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(option => option.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a radio group bound to AnnualPricing. Choosing a radio only flips the flag, and
    /// because the callback targets this component the table re-renders with the other price and
    /// wording. Nothing is recalculated, since the annual and monthly costs are always computed
    /// together.
    /// </summary>
    private void BuildPaymentOptions(RenderTreeBuilder item)
    {
        item.OpenElement(0, "div");
        item.AddAttribute(1, "class", "d-flex justify-center");
        item.OpenComponent<MudRadioGroup<bool>>(2);
        item.AddAttribute(3, "Value", AnnualPricing);
        item.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => AnnualPricing = value));
        item.AddAttribute(5, "ChildContent", (RenderFragment)(group =>
        {
            // Sequences 0 and 1 are region sequences; each radio's value is the bool it writes to
            // AnnualPricing.
            AddPaymentOption(group, 0, false, Color.Primary, "Pay Monthly");
            AddPaymentOption(group, 1, true, Color.Secondary, "Pay Annually and Save");
        }));
        item.CloseComponent();
        item.CloseElement();

        item.OpenElement(6, "div");
        item.AddAttribute(7, "class", "d-flex justify-center");
        item.OpenComponent<MudText>(8);
        item.AddAttribute(9, "Typo", Typo.caption);
        // The claim matches the pricing rates: the annual rate per unit is 5000, and the monthly
        // rate is 6000 / 12 = 500, so one year costs ten months.
        item.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(0, "With an annual subscription you pay for 10 months and get 2 months FREE!")));
        item.CloseComponent();
        item.CloseElement();
    }

    private static void AddPaymentOption(RenderTreeBuilder builder, int sequence, bool value, Color color, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudRadio<bool>>(0);
        builder.AddAttribute(1, "Value", value);
        builder.AddAttribute(2, "Color", color);
        builder.AddAttribute(3, "Size", Size.Large);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(radio => radio.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds the price card inside four wrapper divs: a header with the price and period, the
    /// feature list and the call-to-action button, then an optional savings panel. It reads the
    /// figures set by CalculateRecruitPrice and computes only the credit count itself.
    /// </summary>
    private void BuildPricingTable(RenderTreeBuilder item)
    {
        item.OpenElement(0, "div");
        item.AddAttribute(1, "class", " d-flex justify-center");
        item.OpenElement(2, "div");
        item.AddAttribute(3, "class", "demo10");
        item.OpenElement(4, "div");
        item.AddAttribute(5, "class", "col-sm-12 mt-5");
        item.OpenElement(6, "div");
        item.AddAttribute(7, "class", "pricingTable10");

        item.OpenElement(8, "div");
        item.AddAttribute(9, "class", "pricingTable-header");
        item.AddMarkupContent(10, "<h3 class=\"heading\">Fendarel Recruit Predictable Cost</h3>");
        item.OpenElement(11, "span");
        item.AddAttribute(12, "class", "price-value");
        // The two branches use different sequence numbers (13 and 14), so the diff treats the
        // annual and monthly price texts as different frames when the plan changes.
        string period;
        if (AnnualPricing)
        {
            // The "c0" format gives a currency string with no decimals in the current culture.
            item.AddContent(13, PredictableAnnualCost.ToString("c0"));
            // The singular wording is used only when exactly one employee is selected.
            period = CandidateCount == 1 ? " employ per annum" : " employs per annum";
        }
        else
        {
            item.AddContent(14, PredictableMonthlyCost.ToString("c0"));
            period = CandidateCount == 1 ? " employ over 12 months" : " employs over 12 months";
        }
        item.OpenElement(15, "span");
        item.AddAttribute(16, "class", "month");
        item.AddContent(17, "/");
        item.AddContent(18, CandidateCount);
        item.AddContent(19, period);
        item.CloseElement();
        item.CloseElement();
        // Closes, in order, the month span, the price-value span and the header div.
        item.CloseElement();

        item.OpenElement(20, "div");
        item.AddAttribute(21, "class", "pricing-content");
        item.OpenElement(22, "ul");
        // Integer division runs first. SalaryRange 100000 with 3 employees gives 100000 / 50000 =
        // 2, then 2 * 3 = 6 credits. The top band, 300000, gives 6 credits per employee.
        int credits = SalaryRange / 50000 * CandidateCount;
        item.OpenElement(23, "li");
        item.AddContent(24, "Purchase ");
        item.AddContent(25, credits);
        item.AddContent(26, credits == 1 ? " recruit credit" : " recruit credits");
        item.CloseElement();
        // Only one plan row is shown; sequences 27 and 28 keep the two rows distinct. The last
        // argument is the OnInfoClicked case (1 or 9) whose message the row's button opens.
        if (AnnualPricing)
        {
            AddInfoItem(item, 27, "Pay in advance and save!", null, 1);
        }
        else
        {
            AddInfoItem(item, 28, "Pay monthly with a 12 month agreement.", null, 9);
        }
        // The markup argument appends underlined HTML after the plain text and is added as raw
        // markup, not as encoded text.
        AddInfoItem(item, 29, "Recruit credits ", "<u>never</u> expire", 2);
        AddInfoItem(item, 30, "Top-up anytime", null, 3);
        AddInfoItem(item, 31, "Dedicated recruiter", null, 4);
        AddInfoItem(item, 32, "Full visability 24/7/365", null, 5);
        AddInfoItem(item, 33, "Three month candidate guarantee", null, 6);
        AddInfoItem(item, 34, "Credits consumed on ", "<u>success</u> only", 7);
        AddInfoItem(item, 35, "Transition to/from in-house recruiting easily", null, 8);
        // Closes the feature list.
        item.CloseElement();

        item.OpenComponent<MudButton>(36);
        // The click handler is OpenDialog, which sends the current plan and figures to the quote
        // form.
        item.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDialog));
        item.AddAttribute(38, "Class", "read");
        item.AddAttribute(39, "Variant", Variant.Filled);
        item.AddAttribute(40, "StartIcon", Icons.Material.Filled.Email);
        item.AddAttribute(41, "Color", Color.Error);
        item.AddAttribute(42, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Talk to us Today")));
        item.CloseComponent();
        item.AddMarkupContent(43, "<h6>All prices exclude GST</h6>");
        item.AddMarkupContent(44, "<h6>Buy ahead and save, ask us how!</h6>");
        // Closes the pricing-content div.
        item.CloseElement();

        // The savings panel shows only when the saving is above 500. CalculateRecruitPrice keeps
        // drawing until AverageSavings exceeds 500, so the panel appears after any completed
        // calculation.
        if (AverageSavings > 500)
        {
            item.OpenElement(45, "div");
            item.AddAttribute(46, "class", "pricingTable-saving");
            item.AddMarkupContent(47, "<h3 class=\"heading\">Your Average Estimated Annual Saving</h3>");
            item.AddMarkupContent(48, "<h6 class=\"heading\">(based on our annual payment plan)</h6>");
            item.OpenElement(49, "span");
            item.AddAttribute(50, "class", "saving-value");
            item.AddContent(51, AverageSavings.ToString("c0"));
            item.OpenElement(52, "span");
            item.AddAttribute(53, "class", "month");
            item.AddContent(54, "on a salary of ");
            item.AddContent(55, AverageSalary.ToString("c0"));
            item.CloseElement();
            item.CloseElement();
            item.CloseElement();
        }

        // Closes, innermost first, the pricingTable10, col-sm-12, demo10 and centering divs opened
        // at the start of the method.
        item.CloseElement();
        item.CloseElement();
        item.CloseElement();
        item.CloseElement();
    }

    /// <summary>
    /// Adds one list row holding text, optional raw markup and an info button. The region keeps the
    /// inner sequences 0 to 7 local. content is captured separately for each call, so each button
    /// opens its own message through OnInfoClicked, and the numbers 1 to 9 must match the cases in
    /// that switch.
    /// </summary>
    private void AddInfoItem(RenderTreeBuilder builder, int sequence, string text, string markup, int content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddContent(1, text);
        if (markup != null)
        {
            builder.AddMarkupContent(2, markup);
        }
        builder.OpenComponent<MudIconButton>(3);
        builder.AddAttribute(4, "Icon", Icons.Material.Filled.Info);
        builder.AddAttribute(5, "aria-label", "delete");
        builder.AddAttribute(6, "Size", Size.Small);
        // The lambda closes over this call's content value, not a shared variable.
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInfoClicked(content)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
